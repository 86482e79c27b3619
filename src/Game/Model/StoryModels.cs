/*
 * Request models for starting, suspending and unlocking a story and for updating its like count.
 * Each Single* class derives from its base without adding members, so only its type sets it apart.
 */
namespace Game.Model {
    public class StoryStartModel : ModelSuite.RESTModel {
        public int episodeId;
        public string episodeGroup;
        public string unlockFlag;
        public string status;
        public int[] choicesIndexs;
        public string episodeSessionId;
    }

    public class SingleStoryStartModel : StoryStartModel {
    }

    public class StorySuspendModel : ModelSuite.RESTModel {
        public int taps;
        public string episodeSessionId;
        public int[] choiceIndexs;
    }

    public class SingleStorySuspendModel : StorySuspendModel {
    }

    public class StoryUnlockModel : ModelSuite.RESTModel {
        public int episodeId;
        public int unlockGroup;
        public string episodeGroup;
        public string status;
    }

    public class SingleStoryUnlockModel : StoryUnlockModel {
    }

    public class StoryUpdateLikeModel : ModelSuite.RESTModel {
        public string episodeSessionId;
        public int currentLike;
        public string status;
    }

    public class SingleStoryUpdateLikeModel : StoryUpdateLikeModel {
    }
}
