/*
 * Shows one obtained item as a box that starts closed, with the item sprite invisible. OpenItem
 * switches to the opened box sprite, reveals the item, counts release items in the given stock
 * view and plays the opening sound. Cells are built by Create from a prefab loaded from Resources.
 */
using Engine.Platform.Unity.NGUI;
using UnityEngine;
using Game.Model.Work;
using Game.Bacon.Puzzle.Common;
using Game.Bacon.Puzzle.Sound;

namespace Game.Bacon.View.Work
{
	public class GotItemCell : InteractionView
	{
		const string		_prefabPath = "Prefabs/Scene/GotItem";
		private GotItemModel	_model;						//!< モデル
		public UISprite 	baseSprite;
		public UISprite 	itemSprite;

		public static GotItemCell Create(GameObject parent)
		{
			GameObject baseGameObject = Resources.Load(_prefabPath) as GameObject;
			if (baseGameObject == null)
			{
				// Returns null when the prefab cannot be loaded from Resources.
				return null;
			}
			// 描画
			GameObject myGameObject = GameObject.Instantiate(baseGameObject) as GameObject;
			if (parent != null)
			{
				myGameObject.transform.parent = parent.transform;
			}
			// Setting the parent keeps the world position, so the prefab's local position,
			// rotation and scale are copied afterwards to place the cell as authored under its
			// parent.
			myGameObject.transform.localPosition = baseGameObject.gameObject.transform.localPosition;
			myGameObject.transform.localRotation = baseGameObject.gameObject.transform.localRotation;
			myGameObject.transform.localScale = baseGameObject.gameObject.transform.localScale;

			// ゲームオブジェクト操作クラスの準備
			GotItemCell	view = myGameObject.GetComponent<GotItemCell>();
			return view;
		}

		protected override void Awake()
		{
			if (itemSprite != null)
			{
				itemSprite.alpha = 0;
			}
		}

		protected override void Start()
		{
		}

		/// <summary>
		/// モデルの設定
		/// </summary>
		/// <param name="model"></param>
		public void SetModel(GotItemModel model)
		{
			_model = model;
			UpdateView();
		}

		public void SetAtlas(UIAtlas atlas)
		{
			if (itemSprite != null)
			{
				itemSprite.atlas = atlas;
			}
		}

		public void UpdateView()
		{
			if (_model == null) {
				return;
			}
			if (baseSprite != null)
			{
				baseSprite.spriteName = _model.GetCloseBoxSpriteName();
			}
			if (itemSprite != null)
			{
				itemSprite.spriteName = _model.GetSpriteName();
			}
		}

		public void OpenItem(ReleaseItemView stock_view)
		{
			if (baseSprite != null)
			{
				baseSprite.spriteName = _model.GetBoxSpriteName();
			}
			if (itemSprite != null)
			{
				itemSprite.alpha = 1;
			}
			// Requires a model set earlier. Only release-type items are counted in the stock view,
			// and rarity 3 plays a second sound.
			if (stock_view != null && _model.type == GotItemType.Release)
			{
				stock_view.Increment(_model.id);
			}
			PuzzleManager<SoundManager>.instance.PlaySE(SEType.CaseOpen, 8);
			if (_model.rarity == 3)
			{
				PuzzleManager<SoundManager>.instance.PlaySE(SEType.GetRare, 8);
			}
		}
	}
}
