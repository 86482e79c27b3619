/*
 * Work screen data: target character, experience progress, puzzle level, and lists of held release
 * and boost items that both start empty.
 */
using System.Collections.Generic;

namespace Game.Model.Work {
    public class WorkIndexModel : ModelSuite.Model {
        public string targetCharaId;
        public int currentExp;
        public int nextExp;
        public int puzzleLv;
        public List<ItemStockModel> releaseItems = new List<ItemStockModel>();
        public List<BoostItemModel> boostItems = new List<BoostItemModel>();
    }
}
