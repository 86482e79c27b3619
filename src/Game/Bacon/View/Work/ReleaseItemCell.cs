/*
 * Shows one release item's stock count, remaining count and icon from its status, and pulses the
 * count when an increment matches its id.
 */
using Game.Model;
using Engine.Platform.Unity;
using Engine.Platform.Unity.NGUI;
using DG.Tweening;

namespace Game.Bacon.View.Work
{
	public class ReleaseItemCell : InteractionView
	{
		private const int _countMax = 999;

		private ReleaseItemStockStatus _model;

		public UISprite itemSprite;
		public UILabel countLabel;
		public UnityEngine.GameObject remainObject;
		public UILabel remainLabel;

		protected override void Start () 
		{
		}

		public void SetModel(ReleaseItemStockStatus model)
		{
			_model = model;
			UpdateView();
		}

		public void Increment(string id)
		{
			// ReleaseItemView sends every increment to every cell, so only the cell with the
			// matching id reacts.
			if(_model.id != id)
			{
				return;
			}
			_model.num++;
			// Remaining stops at zero; a value of -1 is left as is and shown as "-" by UpdateView.
			if(_model.lessCount > 0)
			{
				_model.lessCount--;
			}
			DOTween.Kill(countLabel);
			// The count jumps to double size and eases back to normal over 0.5s.
			countLabel.transform.localScale = UnityEngine.Vector3.one * 2f;
			countLabel.transform.DOScale(UnityEngine.Vector3.one, 0.5f).SetEase(Ease.InQuad);
			UpdateView();
		}

		public void UpdateView()
		{
			if(_model == null)
			{
				return;
			}
			
			if(countLabel != null)
			{
				// Counts above 999 show as "999+".
				if(_model.num > _countMax)
				{
					countLabel.text = _countMax.ToString() + "+";
				}
				else
				{
					countLabel.text = _model.num.ToString();
				}
			}
			if(remainLabel != null)
			{
				if(_model.lessCount == -1)
				{
					remainLabel.text = "-";
				}
				else
				{
					remainLabel.text = _model.lessCount.ToString();
				}
			}
			if(itemSprite != null)
			{
				itemSprite.spriteName = _model.GetSpriteName();
			}
		}

		public void SetRemainActive(bool flag)
		{
			if(remainObject == null)
			{
				return;
			}
			remainObject.SetActive(flag);
		}

		public void SetAtlas(UIAtlas atlas)
		{
			if(itemSprite == null)
			{
				return;
			}
			itemSprite.atlas = atlas;
		}
	}
}
