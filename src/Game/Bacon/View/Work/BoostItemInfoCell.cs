/*
 * Shows one boost item's sprite, name and description in the info list. SetModel stores the model
 * and redraws it. UpdateView needs a model already set whose id is numeric, because the id is
 * parsed to a BoostItemType for the sprite.
 */
using Game.Model;
using UnityEngine;
using Engine.Platform.Unity.NGUI;

namespace Game.Bacon.View.Work
{
	public class BoostItemInfoCell : InteractionView
	{
		BoostItemModel _model;

		public UISprite 	baseSprite;
		public UISprite 	itemSprite;

		public UILabel		titleLabel;
		public UILabel 		overviewLabel;

		public void UpdateView()
		{
			if (itemSprite != null)
			{
				var type = (BoostItemType)int.Parse(_model.id);
				itemSprite.spriteName = type.GetSpriteName();
			}
			if (titleLabel != null)
			{
				titleLabel.text = _model.name;
			}
			if (overviewLabel != null)
			{
				overviewLabel.text = _model.description;
			}
		}

		public void SetModel(BoostItemModel model)
		{
			_model = model;
			UpdateView();
		}
	}
}
