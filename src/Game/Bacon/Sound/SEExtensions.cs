/*
 * Maps each SE enum value to a sound name and a default volume by its integer value, and registers
 * the loaded asset with the audio manager. filenames and defaultVolume are parallel arrays of
 * eleven entries indexed by (int)se, so both must follow the SE enum order.
 */
using System;
using Engine.Sound;
using Engine.Common;
using UnityEngine;
using Engine.Platform.Unity;

namespace Game.Bacon.Sound {
    public static class SEExtensions {
        static string[] filenames = new string[] {
            "se_system_button_general",
            "se_system_button_cancel",
            "se_system_chartmap_characterscroll",
            "se_system_like",
            "se_system_loginbonus",
            "se_system_love",
            "se_system_popup_appear",
            "se_system_popup_close",
            "se_system_scenario_release",
            "se_system_scenario_unlock",
            "se_system_scenario_unlock_brave",
        };

        /// <summary>
        /// Holds the volume for the sound at the same index in filenames, e.g. index 3 gives 0.25.
        /// </summary>
        static float[] defaultVolume = new float[]{
            0.16f,
            0.16f,
            0.16f,
            0.25f,
            0.50f,
            0.50f,
            0.10f,
            0.10f,
            0.33f,
            0.33f,
            0.33f,
        };


        public static string alias(this SE se) {
            return filenames[(int)se];
        }

        public static string filename(this SE se) {
            return filenames[(int)se];
        }

        public static float volume(this SE se) {
            return defaultVolume[(int)se];
        }
    
        /// <summary>
        /// Unlike the BGM version, this fetches the loaded asset object rather than a raw path and
        /// registers it with its default volume; alias and filename are the same string.
        /// </summary>
        public static void Regist(this SE se, Action onregist = null) 
        {
            var asset = GameInstance.instance.assetPool.Fetch(filename(se));
            AudioManagerHolder.instance.audioManager.RegistSE(alias(se), asset.asset, volume(se), onregist);
        }
    }
}
