/*
 * Shows one boost item as a toggle button. SetModel stores the item model, and UpdateView draws
 * its count, exchange cost and sprite. A tap toggles the item on or off while at least one is
 * owned and reports this to selectedAction; with none owned, the tap goes to buyItemAction
 * instead. While the item is on, the shown count is one less than the number owned, previewing its
 * use.
 */
using Game.Model;
using UnityEngine;
using Engine.Platform.Unity.NGUI;
using System;

namespace Game.Bacon.View.Work
{
	public class BoostItemButton : InteractionView
	{
		const int 					_countMax = 999;
		BoostItemModel				_model;
		bool						_isOn;

		public UISprite 			baseSprite;
		public UISprite 			itemSprite;
		public UILabel 				stateLabel;
		public UILabel 				countLabel;
		public UILabel 				costLabel;
		public UIWidget 			costWidget;
		public Action<BoostItemButton> selectedAction;
		public Action<BoostItemButton> buyItemAction;

		protected override void Start()
		{
			SetSelect(false);
		}

		public BoostItemModel model
		{
			get
			{
				return _model;
			}
		}

		public void SetModel(BoostItemModel model)
		{
			_model = model;
			UpdateView();
		}

		public void UpdateView()
		{
			if (_model == null)
			{
				return;
			}
			if (_isOn)
			{
				SetCount(_model.num -1);
			}
			else
			{
				SetCount(_model.num);
			}

			if (costLabel != null)
			{
				costLabel.text = "×" + _model.exchangeNum.ToString();
			}			
			if (itemSprite != null)
			{
				// The model id must be a numeric string; it is parsed to a BoostItemType to choose
				// the sprite, and a non-numeric id throws.
				itemSprite.spriteName = ((BoostItemType)int.Parse(_model.id)).GetSpriteName();
			}
			var flag = (_model.num > 0);
			SetAvailable(flag);

			// With none owned and the item not for sale, the button is dimmed to half alpha and
			// its count and cost are hidden. Its collider is also disabled, so it can no longer be
			// tapped.
			if (!flag && _model.notForSale)
			{
				SetNotForSale();
			}
		}

		void SetSelect(bool flag)
		{
			if (stateLabel != null)
			{
				stateLabel.gameObject.SetActive(true);
				if (flag)
				{
					stateLabel.text = "ON";
				}
				else
				{
					stateLabel.text = "OFF";
				}
			}
			if (baseSprite != null)
			{
				if (flag)
				{
					baseSprite.color = new Color (0.5f, 0.5f, 0.5f);
					baseSprite.spriteName = "work_boost_on";
				}
				else
				{
					baseSprite.color = new Color (0f, 0.41764706f, 0.5f);
					baseSprite.spriteName = "work_boost_off";
				}
			}
		}

		/// <summary>
		/// Owning none hides the ON/OFF label, shows the cost widget and a zero count, and tints
		/// the base. Owning some keeps the base tint matching the on/off state.
		/// </summary>
		void SetAvailable(bool flag)
		{
			if (stateLabel != null)
			{
				stateLabel.gameObject.SetActive(flag);
			}
			if (countLabel != null && !flag)
			{
				countLabel.text = "所持数: [E5D200]0[-]";
			}
			if (costWidget != null)
			{
				costWidget.gameObject.SetActive(!flag);
			}
			if (baseSprite != null)
			{
				if (flag)
				{
					if (_isOn)
					{
						baseSprite.color = new Color (0.5f, 0.5f, 0.5f);
					}
					else
					{
						baseSprite.color = new Color (0f, 0.41764706f, 0.5f);
					}
				}
				else
				{
					baseSprite.color = new Color (0.4490196f, 0.4117647f, 0f);
				}
			}
		}

		void SetNotForSale()
		{
			if (countLabel != null)
			{
				countLabel.gameObject.SetActive(false);
			}
			if (costWidget != null)
			{
				costWidget.gameObject.SetActive(false);
			}
			alpha = 0.5f;
			_collider.enabled = false;
		}

		void SetCount(int count)
		{
			if (countLabel != null)
			{
				countLabel.text = "所持数:";
				// Counts above 999 are capped in the label, so an owned count of 1500 reads
				// "999+".
				if (count > _countMax)
				{
					countLabel.text += _countMax.ToString() + "+";
				}
				else
				{
					countLabel.text += count.ToString();
				}
			}
		}

		public override void OnTapped()
		{
			if (_model.num > 0)
			{
				UseItem();
			}
			else
			{
				BuyItem();
			}
		}

		void UseItem()
		{
			_isOn = !_isOn;
			SetSelect(_isOn);
			if (_isOn)
			{
				SetCount(_model.num -1);
			}
			else
			{
				SetCount(_model.num);
			}
			if (selectedAction != null)
			{
				selectedAction(this);
			}
		}

		void BuyItem()
		{
			if (buyItemAction != null)
			{
				buyItemAction(this);
			}
		}
	}
}
