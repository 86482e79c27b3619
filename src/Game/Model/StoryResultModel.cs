/*
 * Holds a story result exchange: the episode session, choice outcome, love and like values,
 * display text, and lists of unlocked chapter and episode ids. unlockEpisode maps an unlocked
 * episode id back to its master record.
 */
using Engine.Common;
using static Game.Model.MasterModel;
using ModelSuite;

namespace Game.Model
{
    public class StoryResultModel : RESTModel
    {
        // core情報
		public string episodeSessionId;
		public bool choiceSusccess;
        public int choiceIndex;
		public string[] cgNames;
		public string episodeId;
		public string charaId;
        
        //呼び出しで差異が出る。
        public int beforeLove;
        public int afterLove;
        public int loveNormalThreshold;
        public int loveHappyThreshold;
        public int loveMax;

        public int currentLike;
        public int maxLike;

        //サーバーのkeyから逆算して送る
		public string displayTitle;
		public string displayMessage;
		public string chapterId;
		public int routeGroupIndex;
		public string routeName;
		public int chapterProgress;
		public int[] unlockChapterId;
		public int[] unlockEpisodeId;
		public int[] unlockMiniEpisodeId;
		public int[] unlockLastEpisodeId;

		public StoryResultModel() : base()
		{
		}
		/// <summary>
		/// Returns null for an out-of-range index. Otherwise the id becomes a string key into the
		/// main episode table, taken from the event master when event_type is set. For example,
		/// unlockEpisodeId {12} with index 0 gives key 12.
		/// </summary>
		public EpisodeModel unlockEpisode(int index, string event_type)
		{
			if (index < 0 || unlockEpisodeId.Length <= index)
			{
				return null;
			}

			if(string.IsNullOrEmpty(event_type))
			{
				return GameInstance.instance.masterModel.episode["main"][unlockEpisodeId[index].ToString()];
			}
			return GameInstance.instance.masterModel.eventInfo[event_type].episode["main"][unlockEpisodeId[index].ToString()];
		}
	}
}
