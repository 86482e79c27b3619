/*
 * Holds a fixed row of boost item buttons and gives each one the model at the same index. It
 * forwards the buttons' select and buy events to its own callbacks.
 */
using Game.Model;
using UnityEngine;
using System.Collections.Generic;
using Engine.Platform.Unity.NGUI;
using System;

namespace Game.Bacon.View.Work
{
    public class BoostItemView : InteractionView
	{
		public Action<BoostItemButton> selectedAction;
		public Action<BoostItemButton> buyItemAction;
		[SerializeField]
		private List<BoostItemButton>		_buttons = new List<BoostItemButton>();
		private List<BoostItemModel>		_models = new List<BoostItemModel>();

		protected override void Start()
		{
			for (int i = 0; i < _buttons.Count; ++i)
			{
				BoostItemButton button = _buttons[i];
				if (button == null)
				{
					continue;
				}
				// Subscribed once in Start, so each button's taps reach selectedAction and
				// buyItemAction through OnSelected and OnBuyItem.
				button.selectedAction += OnSelected;
				button.buyItemAction += OnBuyItem;
			}
		}

		public void UpdateView()
		{
			for (int i = 0; i < _buttons.Count; ++i)
			{
				BoostItemButton button = _buttons[i];
				if (button == null)
				{
					continue;
				}
				// Buttons without a model are made invisible.
				if (i >= _models.Count)
				{
					button.alpha = 0f;
					continue;
				}
				BoostItemModel model = _models[i];
				button.SetModel(model);
			}
		}

		public void SetModels(List<BoostItemModel> models)
		{
			if (models == null)
			{
				return;
			}
			// The caller's list itself is stored, not copied; a null list is ignored and the
			// previous models stay.
			_models = models;
			UpdateView();
		}

		public void OnSelected(BoostItemButton view)
		{
			if (selectedAction != null)
			{
				selectedAction(view);
			}
		}

		public void OnBuyItem(BoostItemButton view)
		{
			if (buyItemAction != null)
			{
				buyItemAction(view);
			}
		}
	}
}
