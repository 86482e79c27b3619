/*
 * Binds three sliders to the audio manager's master BGM, SE and voice volumes and saves the
 * manager's preferences on confirm. Init fills the sliders from the manager before registering
 * their change handlers, then wires mute and restore-defaults buttons. Each slider change writes
 * its value to both the manager and a local field; SE and voice changes also play a sample while
 * the dialog is showing. OnEnable registers those two sample sounds and OnDisable unloads them.
 */
using Engine.Common;
using Engine.Platform.Unity.NGUI;
using Engine.Platform.Unity.NGUI.Dialog;
using Engine.Sound;
using UnityEngine;

namespace Game.Bacon.View
{
   public class SoundSettings : DialogContent
   {
      [SerializeField]
      InteractionView _muteButton;
      
      [SerializeField]
      UISlider bgmVolumeSlider;

      [SerializeField]
      UISlider seVolumeSlider;

      [SerializeField]
      UISlider voiceVolumeSlider;

      [SerializeField]
      InteractionView _restoreDefaults;

      [SerializeField]
      float bgmVolume = 1f;

      [SerializeField]
      float seVolume = 1f;

      [SerializeField]
      float voiceVolume = 1f;

      [SerializeField]
      bool _playSound = true;

      public override void Init()
      {
         base.Init();

         // Sliders are filled before the onChange handlers are added, so this first fill cannot
         // play samples or rewrite the manager.
         InitSliders();

         EventDelegate.Add(bgmVolumeSlider.onChange, AdjustBgmVolume);
         EventDelegate.Add(seVolumeSlider.onChange, AdjustSeVolume);
         EventDelegate.Add(voiceVolumeSlider.onChange, AdjustVoiceVolume);

         dialog.OnConfirmEvent(AudioManagerHolder.instance.audioManager.SavePreferences);

         _muteButton.tappedAction += (a) => ToggleMute();

         _restoreDefaults.tappedAction += (a) =>
         {
            AudioManagerHolder.instance.audioManager.RestoreDefaults();
            // Reloads the sliders from the restored manager values; _playSound keeps this from
            // playing samples.
            InitSliders();
         };
      }

      void OnEnable()
      {
         AudioManagerHolder.instance.audioManager.RegistSE("ss", Resources.Load("se_secondsecret"));
         AudioManagerHolder.instance.audioManager.RegistSE("ok", Resources.Load("se_ok"));
      }

      void OnDisable()
      {
         AudioManagerHolder.instance.audioManager.UnloadSE("ss");
         AudioManagerHolder.instance.audioManager.UnloadSE("ok");
      }

      void AdjustBgmVolume()
      {
         // The chained assignment stores the slider value in the manager and in the local field.
         bgmVolume = AudioManagerHolder.instance.audioManager.masterBGMVolume = bgmVolumeSlider.value;
      }

      void AdjustSeVolume()
      {
         seVolume = AudioManagerHolder.instance.audioManager.masterSEVolume = seVolumeSlider.value;

         // The sample plays only when the user moves the slider in a visible dialog, not while
         // InitSliders sets values.
         if (dialog.IsShowing && _playSound)
            AudioManagerHolder.instance.audioManager.PlaySE("ok", 0.1f, 1, false, 0f);
      }

      void AdjustVoiceVolume()
      {
         voiceVolume = AudioManagerHolder.instance.audioManager.masterVoiceVolume = voiceVolumeSlider.value;

         if (dialog.IsShowing && _playSound)
            AudioManagerHolder.instance.audioManager.PlayVoice("ss", 0.95f, 0.95f);
      }

      void ToggleMute()
      {
         Debug.Log("Muting...");
         // Mute zeroes SE and BGM and stops BGM, leaves voice volume as it is, and does not move
         // the sliders.
         AudioManagerHolder.instance.audioManager.masterSEVolume = 0f;
         AudioManagerHolder.instance.audioManager.masterBGMVolume = 0f;
         AudioManagerHolder.instance.audioManager.StopBGM();
      }

      void InitSliders()
      {
         // Suppresses preview sounds while values are assigned programmatically, since after Init
         // those assignments can fire the onChange handlers.
         _playSound = false;

         bgmVolumeSlider.value = AudioManagerHolder.instance.audioManager.masterBGMVolume;
         seVolumeSlider.value = AudioManagerHolder.instance.audioManager.masterSEVolume;
         voiceVolumeSlider.value = AudioManagerHolder.instance.audioManager.masterVoiceVolume;

         _playSound = true;
      }
   }
}
