/*
 * Obtained item with helpers that build sprite names from its id, type and rarity.
 */
namespace Game.Model.Work {
    /// <summary>
    /// 獲得アイテム
    /// </summary>
    public class GotItemModel : ModelSuite.Model {
        public string id;
        public GotItemType type;
        public int num;
        public int rarity;

        public string GetSpriteName() {
            string spriteName = string.Empty;
            if (type == GotItemType.Release) {
                // Release items pad the id to two digits, so "3" gives "release_item_03". Other
                // types parse the id as a BoostItemType, which throws on a non-numeric id.
                spriteName = "release_item_" + id.PadLeft(2, '0');
            } else {
                spriteName = ((BoostItemType)int.Parse(id)).GetSpriteName();
            }
            return spriteName;
        }

        public string GetCloseBoxSpriteName() {
            // Rarity 2 gives "work_got_02_close". The open variant differs only in its suffix.
            return "work_got_" + rarity.ToString().PadLeft(2, '0') + "_close";
        }

        public string GetBoxSpriteName() {
            return "work_got_" + rarity.ToString().PadLeft(2, '0') + "_open";
        }
    }
}
