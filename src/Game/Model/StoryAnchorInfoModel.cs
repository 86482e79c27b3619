/*
 * Points to one story position by chapter, character, episode and group, with optional event tags.
 */
using UnityEngine;
using ModelSuite;

namespace Game.Model {
    public class StoryAnchorInfoModel : ModelSuite.Model {
        public int chapterId;
        public int charaId;
        public int episodeId;
        public string episodeGroup;
        public string eventType;
        public string eventId;
    }
}
