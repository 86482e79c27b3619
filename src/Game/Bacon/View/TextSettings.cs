/*
 * Edits text display speed and auto-advance delay, stored in PlayerPrefs as "displayCPS" and
 * "autoDelay". The 0 to 1 slider positions are turned into pending values in _tempCPS and
 * _tempAutoDelay. Only confirm or restore defaults writes PlayerPrefs. InitSliders performs the
 * reverse mapping from the saved values.
 */
using Engine.Common;
using Engine.Platform.Unity.NGUI;
using Engine.Platform.Unity.NGUI.Dialog;
using Engine.Sound;
using UnityEngine;

namespace Game.Bacon.View
{
   public class TextSettings : DialogContent
   {
      [SerializeField]
      UISlider _textSpeedSlider;

      [SerializeField]
      UISlider _autoSpeedSlider;

      [SerializeField]
      int _tempCPS;

      [SerializeField]
      float _tempAutoDelay;
      
      [SerializeField]
      InteractionView _restoreDefaults;

      public override void Init()
      {
         base.Init();

         InitSliders();

         EventDelegate.Add(_textSpeedSlider.onChange, AdjustTextSpeed);
         EventDelegate.Add(_autoSpeedSlider.onChange, AdjustAutoSpeed);
         // Both pending values are computed once so they match the sliders even if no change fires
         // before confirm.
         AdjustTextSpeed();
         AdjustAutoSpeed();

         dialog.OnConfirmEvent(SavePreferences);

         _restoreDefaults.tappedAction += (a) =>
         {
            RestoreDefaults();
         };
      }

      void AdjustTextSpeed()
      {
         // Linear map rounded to an integer: 0 gives textCpsMin and 1 gives textCpsMax. With a
         // minimum of 10 and a maximum of 50, 0.5 gives 30.
         _tempCPS = Mathf.RoundToInt(_textSpeedSlider.value * (Constants.textCpsMax - Constants.textCpsMin)) + Constants.textCpsMin;
      }

      void AdjustAutoSpeed()
      {
         // Inverted map: slider 1 gives a delay of 0 and slider 0 gives textAutoMax, so moving
         // right shortens the wait.
         _tempAutoDelay = Constants.textAutoMax - _autoSpeedSlider.value * Constants.textAutoMax;
      }

      void SavePreferences()
      {
         PlayerPrefs.SetInt("displayCPS", _tempCPS);
         PlayerPrefs.SetFloat("autoDelay", _tempAutoDelay);
      }

      void RestoreDefaults()
      {
         // Defaults are written to PlayerPrefs at once, without waiting for confirm.
         PlayerPrefs.SetInt("displayCPS", Constants.textCpsDefault);
         PlayerPrefs.SetFloat("autoDelay", Constants.textAutoDefault);
         _tempCPS = Constants.textCpsDefault;
         _tempAutoDelay = Constants.textAutoDefault;
         InitSliders();
      }

      void InitSliders()
      {
         // Reverses AdjustTextSpeed; a missing key falls back to textCpsDefault.
         _textSpeedSlider.value = (PlayerPrefs.GetInt("displayCPS", Constants.textCpsDefault) - Constants.textCpsMin) / (float)(Constants.textCpsMax - Constants.textCpsMin);
         Debug.Log("displayCPS set to " + PlayerPrefs.GetInt("displayCPS", Constants.textCpsDefault));
         Debug.Log("Constants.textCpsMax - Constants.textCpsMin: " + (Constants.textCpsMax - Constants.textCpsMin));
         Debug.Log("(Constants.textAutoMax - PlayerPrefs.GetFloat(\"autoDelay\", Constants.textAutoDefault)) : " + (Constants.textAutoMax - PlayerPrefs.GetFloat("autoDelay", Constants.textAutoDefault)));
         // Reverses AdjustAutoSpeed: a delay of 0 puts the slider at 1.
         _autoSpeedSlider.value = (Constants.textAutoMax - PlayerPrefs.GetFloat("autoDelay", Constants.textAutoDefault)) / Constants.textAutoMax;
      }
   }
}
