/*
 * Per-character route tree from the home response: love value, thresholds and maximum, background,
 * ending flags and chapters. Each chapter holds episodes in two levels of string-keyed
 * dictionaries.
 */
using System.Collections.Generic;
using ModelSuite;

namespace Game.Model {

    public class RouteNodeModel : ModelSuite.Model {
        public string charaId;
        public int love;
        public int loveNormalThreshold;
        public int loveHappyThreshold;
        public int loveMax;
        public string bgImage;
        public Dictionary<string, bool> endingStatus;

        public Dictionary<string, ChapterNodeModel> chapters;
    }

    public class ChapterNodeModel : ModelSuite.Model {
        public string chapterId;
        public int progress;
        public Dictionary<string, Dictionary<string, EpisodeNodeModel>> episodes;
        /// <summary>
        /// EventIndexModel overwrites these two fields after parsing.
        /// </summary>
        public string eventType;
        public string eventId;
    }
}
