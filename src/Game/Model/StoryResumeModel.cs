/*
 * Story resume data, including a lookup of the episode's master record. The base looks in the
 * master episode table by episodeGroup, then episodeId. The single-story subclass first takes an
 * event key from its API path and looks in that event's episode table.
 */
using System.Collections.Generic;
using Engine.Common;

namespace Game.Model {
    /// <summary>
    /// ストーリー再開情報
    /// </summary>
    public class StoryResumeModel : ModelSuite.RESTModel {
        public string userId;
        public string routeType;
        public int eventId;
        public string characterId;
        public string chapterId;
        public string episodeId;
        public string episodeGroup;
        public string sessionId;
        public int taps;
        public int[] choiceIndexs;
        public int[] choicedIndexs;

        public virtual MasterModel.EpisodeModel episodeMaster() {
            return Singleton<GameInstance>.instance.masterModel.episode[episodeGroup][episodeId];
        }
    }

    /// <summary>
    /// イベントストーリー再開情報
    /// APIパス内の event の次の要素をイベントキーとして使う
    /// </summary>
    public class SingleStoryResumeModel : StoryResumeModel {
        public override MasterModel.EpisodeModel episodeMaster() {
            List<string> apiElements = new List<string>(GetMeta().api.Split('/'));
            // For api "user/event/summer/resume" the key is "summer". With no "event" segment,
            // IndexOf returns -1, so the first segment is used. A trailing "event" indexes past
            // the list and throws.
            string eventKey = apiElements[apiElements.IndexOf("event") + 1];
            return Singleton<GameInstance>.instance.masterModel.eventInfo[eventKey].episode[episodeGroup][episodeId];
        }
    }
}
