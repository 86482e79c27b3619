/*
 * Home screen response: story anchors, event summaries, per-character routes and properties, item
 * stocks, present count and promotions. The virtual Create… factories return plain request models
 * so that a subclass can supply its own. BuildFromJson runs the virtual Init hook after the fields
 * are filled. GameInstance stores this model and copies boostItem and presentCount from it.
 */
using System.Collections.Generic;
using ModelSuite;

namespace Game.Model {
	
    public class HomeIndexModel : RESTModel {
        public string targetCharacter;
        public bool reading;
        public StoryAnchorInfoModel current;
        public StoryAnchorInfoModel lastUnlockNext;

        public List<EventSummaryModel> eventInfo;

        public Dictionary<string, RouteNodeModel> route;
        public Dictionary<string, CharacterPropertyModel> character;

        public Dictionary<string, ItemStockModel> releaseItem;
        public Dictionary<string, ItemStockModel> boostItem;
        public Dictionary<string, bool> availableItemPackIDs;
        public int presentCount;
        public Dictionary<string, PromotionModel> promotion;

        /// <summary>
        /// Callers get request models through these factories so that a subclass can return its own
        /// types; the base versions set no parameters.
        /// </summary>
        public virtual CharacterSelectModel CreateCharacterSelectModel() {
            return new CharacterSelectModel();
        }

        public virtual StoryUnlockModel CreateStoryUnlockModel() {
            return new StoryUnlockModel();
        }

        public virtual StoryStartModel CreateStoryStartModel() {
            return new StoryStartModel();
        }

        public virtual StorySuspendModel CreateStorySuspendModel() {
            return new StorySuspendModel();
        }

        public virtual StoryResumeModel CreateStoryResumeModel() {
            return new StoryResumeModel();
        }
        
        public virtual StoryResultModel CreateStoryResultModel() {
            return new StoryResultModel();
        }
        
        public virtual StoryUpdateLikeModel CreateStoryUpdateLikeModel() {
            return new StoryUpdateLikeModel();
        }
        
        public virtual PuzzleStartModel CreatePuzzleStartModel() {
            return new PuzzleStartModel();
        }
        
        public virtual PuzzleEndModel CreatePuzzleEndModel() {
            return new PuzzleEndModel();
        }
        
        public virtual PuzzleExtendModel CreatePuzzleExtendModel() {
            return new PuzzleExtendModel();
        }

        public virtual ShopBoostItemModel CreateShopBoostItemModel() {
            return new ShopBoostItemModel();
        }

        /// <summary>
        /// Counts only true entries, so {a:true, b:false, c:true} gives 2. A null map is replaced
        /// with an empty one and gives 0.
        /// </summary>
        public int NumPurchasableItemPacks {
            get {
                if (availableItemPackIDs == null) {
                    availableItemPackIDs = new Dictionary<string, bool>();
                }
                int count = 0;
                foreach (bool flag in availableItemPackIDs.Values) {
                    if (flag) {
                            count++;
                    }
                }
                return count;
            }
        }

        /// <summary>
        /// Init runs only after the base has filled the fields, so overrides can rely on the
        /// deserialised data.
        /// </summary>
        public override void BuildFromJson(string jsonString) {
            base.BuildFromJson (jsonString);
            Init ();
        }

        protected virtual void Init() {
            SetDefaultCurrent ();
        }

        /// <summary>
        /// Empty here, but Init still calls it, and EventIndexModel calls it before tagging the
        /// anchors.
        /// </summary>
        protected void SetDefaultCurrent() {
        }

        public class PromotionModel : ModelSuite.Model {
            public string type;
            public string[] args;
        }
    }
}
