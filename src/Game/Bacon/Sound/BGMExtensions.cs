/*
 * Maps each BGM enum value to an audio file name by its integer value and registers it with the
 * audio manager. The order of filenames must match the BGM enum, since the index is (int)bgm;
 * values outside 0–13 throw IndexOutOfRangeException.
 */
using System;
using Engine.Sound;
using Engine.Common;
using UnityEngine;
using Engine.Platform.Unity;

namespace Game.Bacon.Sound {
    public static class BGMExtensions {
        public static string[] filenames = new string[] {
            "BGM_system_home.mp3",
            "BGM_story_daily.mp3",
            "BGM_story_bluelagoon.mp3",
            "BGM_story_stress.mp3",
            "BGM_story_uneasy.mp3",
            "BGM_story_boss.mp3",
            "BGM_story_happiness.mp3",
            "BGM_puzzlein.mp3",
            "BGM_puzzleout.mp3",
            "JINGLE_puzzle_rezult.mp3",
            "BGM_story_romance_painful.mp3",
            "BGM_story_romance_happy.mp3",
            "BGM_story_outdoor_usual.mp3",
            "BGM_story_sadness.mp3"
        };

        /// <summary>
        /// alias and filename read the same entry, so the registered alias equals the file name.
        /// </summary>
        public static string alias(this BGM bgm) {
            return filenames[(int)bgm];
        }

        public static string filename(this BGM bgm) {
            return filenames[(int)bgm];
        }
        

        /// <summary>
        /// Fetches the raw asset from the game's asset pool and registers its path under the alias;
        /// onregist is passed on to the audio manager.
        /// </summary>
        public static void Regist(this BGM bgm, Action onregist = null) {
            var asset = GameInstance.instance.assetPool.RawFetch(filename(bgm));
            AudioManagerHolder.instance.audioManager.RegistBGM(alias(bgm), asset.path, onregist);
        }
    }
}
