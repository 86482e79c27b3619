/*
 * Declares the contract for a sound service with master volumes for three channels (sound effects,
 * background music and voice), plus calls to register, query, play and stop audio by string key.
 * Callers register audio under a key through RegistBGM, RegistSE or RegistInstantSE, each of which
 * takes an oncomplete callback. Later play, stop, query and unload calls name the audio by that
 * same key. Volume preferences can be saved or reset to defaults.
 */
using UnityEngine;

namespace Engine.Sound
{
    public interface IAudioManager
    {
        float masterSEVolume { get; set; }
        float masterBGMVolume { get; set; }
        float masterVoiceVolume { get; set; }

        void SavePreferences();
        void RestoreDefaults();

        // --------------------------------------------------------
        // Setup
        // --------------------------------------------------------
        void RegistBGM(string key, string raw_path, System.Action oncomplete);
        /// <summary>
        /// Unlike RegistBGM, this takes an asset object rather than a path, and its completion
        /// callback is optional.
        /// </summary>
        void RegistSE(string key, object se_asset, float defeault_volume = 1.0f, System.Action oncomplete = null);
        void UnloadSE(string key);
        void UnloadSEAll();
        void RegistInstantSE(string key, float defeault_volume, System.Action oncomplete);
        void UnloadInstantSE(string key);

        // --------------------------------------------------------
        // Get
        // --------------------------------------------------------
        bool IsPlayingSE(string key);
        bool IsPlayingVoice(string key);
        float GetBGMLength(string bgm);

        // --------------------------------------------------------
		// Key指定選択式
		// --------------------------------------------------------
        void PlayBGM(string bgm, float volume = 1.0f);
		void PlayJingle(string jingle, float volume, float ducking);
        void PlayVoice(string vo);
        void PlayVoice(string voice, float volume, float ducking = 1.0f);

        void PlaySE(string se);
        void PlaySE(string se, float volume, int limitation, bool loop, float duration = 0.0f);
        void PlayInstantSE(string se);

		void StopBGM(float duration = 0.0f);
		void StopJingle(float duration);
        void StopSE(float duration);
		void StopSE(string se, float duration);
    }
}
