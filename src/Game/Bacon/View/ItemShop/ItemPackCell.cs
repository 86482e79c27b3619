/*
 * Shows one entry of an item pack. Init stores the present model, picks a sprite for skill and
 * item images, writes the name and count, and returns the cell for chaining.
 */
using Game.Manager;
using Game.Model;
using UnityEngine;

namespace Game.Bacon.View.ItemShop
{
    public class ItemPackCell : MonoBehaviour
    {
        private PresentModel _model;
        /********** UI **********/
        [SerializeField] UISprite _itemSprite;
        [SerializeField] UILabel _itemLabel;

        public ItemPackCell(){}

        public ItemPackCell Init(PresentModel partialPresentModel)
        {
            _model = partialPresentModel;
            // Image types are compared as strings against the enum value's number. Any other type
            // leaves the sprite as the prefab set it.
            if (_model.image.type == ((int)ModelHelper.StorageImageDataType.SKILL).ToString())
            {
                UseSprite();
            }
            else if (_model.image.type == ((int)ModelHelper.StorageImageDataType.ITEM).ToString())
            {
                UseSprite();
            }

            _itemLabel.text = _model.name + "\n×" + _model.count.ToString();
            return this;
        }

        private void UseSprite()
        {
            // A name present in the atlas is shown at 60×60; a non-empty name missing from the
            // atlas gets the fixed fallback sprite at 50×50.
            if (string.IsNullOrEmpty(_model.image.value) || _itemSprite.atlas.GetSprite(_model.image.value) != null)
            {
                _itemSprite.width = 60;
                _itemSprite.height = 60;
                _itemSprite.spriteName = _model.image.value;
            }
            else
            {
                _itemSprite.width = 50;
                _itemSprite.height = 50;
                _itemSprite.spriteName = "home_btn_present";
            }

        }
    }
}
