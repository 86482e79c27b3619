/*
 * Steps an NGUI slider up or down by _nudgeAmount. It snaps the target to a multiple of that
 * amount, clamps it to 0..1 and tweens the value with DOTween over _nudgeDuration.
 */
using UnityEngine;
using DG.Tweening;

[RequireComponent(typeof(UISlider))]
public class UISliderNudger : MonoBehaviour {
   [SerializeField]
   UISlider _slider;
   [SerializeField]
   Transform _thumb;
   [SerializeField]
   float _nudgeAmount = 0.1f;
   [SerializeField]
   float _nudgeDuration = 0.15f;

   void Awake()
   {
      if (_slider == null)
         _slider = GetComponent<UISlider>();
   }

   void Start()
   {
      if (_thumb == null)
         _thumb = _slider.thumb;
   }

   public void NudgeIncrease()
   {
      Nudge(true);
   }

   public void NudgeDecrease()
   {
      Nudge(false);
   }

   void Nudge(bool positive)
   {
      float dir = positive ? 1 : -1;
      float dest = _slider.value + (_nudgeAmount * dir);
      // Snaps to the step grid: 0.37 nudged up by 0.1 gives 0.47, which rounds to 0.5.
      dest = Mathf.Round(dest / _nudgeAmount) * _nudgeAmount;
      dest = Mathf.Clamp01(dest);
      
      // Already at an end and clamped back to it, so no tween is started.
      if (dest == _slider.value && (dest == 1f || dest == 0f))
         return;

      DOTween.To(() => _slider.value, x => _slider.value = x, dest, _nudgeDuration);
   }
}
