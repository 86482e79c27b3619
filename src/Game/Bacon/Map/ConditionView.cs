/*
 * Fills an unlock-condition row: the player's stock of the required item, the amount needed and
 * the item's sprite, all read from the home model's release items.
 */
using Engine.Common;
using Game.Model;
using static Game.Model.MasterModel;
using UnityEngine;

namespace Game.Bacon.Map
{
    public class ConditionView : MonoBehaviour
    {
        [SerializeField]
        private UILabel _current;
        [SerializeField]
        private UILabel _cost;
        [SerializeField]
        private UISprite _itemSpr;

        public void Init(UnlockConditionModel unlock, HomeIndexModel home)
        {
            var items = home.releaseItem;
            // A missing item id logs a warning and leaves every label unchanged; a null stock
            // entry does the same silently.
            if (!items.ContainsKey(unlock.itemId))
            {
                Debug.LogWarning("null unlock item id in player inventory : " + unlock.itemId);
                return;
            }
            ItemStockModel itemStockModel = items[unlock.itemId];
            if (itemStockModel == null)
            {
                return;
            }
            // Counts above 999 show as "999+", with the label allowed to resize to fit.
            if (999 < itemStockModel.num)
            {
                _current.overflowMethod = UILabel.Overflow.ResizeFreely;
                _current.text = "999+";
            }
            else
            {
                _current.text = itemStockModel.num.ToString();
            }
            // A required amount of 5 reads "x5".
            _cost.text = "x" + unlock.num;
            // True only when home is a subclass of HomeIndexModel; the sprite then takes the
            // "eventatlas" atlas from the asset pool, if that asset is a GameObject.
            if (typeof(HomeIndexModel) != home.GetType())
            {
                GameObject gameObject = Singleton<GameInstance>.instance.assetPool.Fetch("eventatlas").asset as GameObject;
                if (gameObject != null)
                {
                    UIAtlas atlas = gameObject.GetComponent<UIAtlas>();
                    _itemSpr.atlas = atlas;
                }
            }
            _itemSpr.spriteName = itemStockModel.master().GetSpriteName();
        }
    }
}
