/*
 * Makes the single event index hand out Single-prefixed request models. Each story and puzzle
 * factory override returns the matching subclass through CreateModel. Flows that go through these
 * factories, such as ModelHelper's unlock, start and resume calls, therefore get the single
 * variants without knowing the event kind.
 */
namespace Game.Model
{
	public class SingleEventIndexModel : EventIndexModel
	{
		public SingleEventIndexModel() : base()
		{
		}

		public override CharacterSelectModel CreateCharacterSelectModel()
		{
			return CreateModel<SingleCharacterSelectModel>();
		}
		public override StoryUnlockModel CreateStoryUnlockModel()
		{
			return CreateModel<SingleStoryUnlockModel>();
		}
        public override StoryStartModel CreateStoryStartModel()
        {
            return CreateModel<SingleStoryStartModel>();
        }
        public override StorySuspendModel CreateStorySuspendModel()
        {
            return CreateModel<SingleStorySuspendModel>();
        }
		public override StoryResumeModel CreateStoryResumeModel()
        {
            return CreateModel<SingleStoryResumeModel>();
        }
		public override StoryResultModel CreateStoryResultModel()
		{
			return CreateModel<SingleStoryResultModel>();
		}
        public override StoryUpdateLikeModel CreateStoryUpdateLikeModel()
        {
            return CreateModel<SingleStoryUpdateLikeModel>();
        }
		
	    public override PuzzleStartModel CreatePuzzleStartModel()
        {
            return CreateModel<SinglePuzzleStartModel>();
        }
	    public override PuzzleEndModel CreatePuzzleEndModel()
	    {
	        return CreateModel<SinglePuzzleEndModel>();
	    }
	    public override PuzzleExtendModel CreatePuzzleExtendModel()
	    {
	        return CreateModel<SinglePuzzleExtendModel>();
	    }
        /// <summary>
        /// The boost item shop model is built with new rather than CreateModel, and it is the plain
        /// ShopBoostItemModel.
        /// </summary>
        public override ShopBoostItemModel CreateShopBoostItemModel()
        {
            return new ShopBoostItemModel();
        }
	}
}
