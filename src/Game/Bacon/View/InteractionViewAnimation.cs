/*
 * Fade helpers that return DOTween tweens. Every Show and Dismiss overload funnels into a
 * FadeAnimation that tweens alpha linearly to 1 or 0, for either an InteractionView or an NGUI
 * UIWidget. A null target yields an empty Sequence instead, so callers can chain or store the
 * result without checking, but the callback is not attached in that case. The InteractionView
 * overloads without a duration use 0.5 seconds, and the overloads with a delay add it through
 * SetDelay after the tween is created.
 */
using DG.Tweening;
using Engine.Platform.Unity.NGUI;
using UnityEngine;

namespace Game.Bacon.View
{
    /// <summary>
    /// View の共通のアニメーションを集めたクラスです。
    /// </summary>
    public static class InteractionViewAnimation
    {
        /// <summary>
        /// Used only by the InteractionView overloads that take no duration.
        /// </summary>
        private static float _defaultDuration = 0.5f;
        
        public static Tween FadeAnimation(InteractionView view, float alpha, float duration, TweenCallback callback = null)
        {
            if (view == null)
            {
                return DOTween.Sequence();
            }

            // The tween reads alpha through the getter when it starts, so the fade begins from
            // whatever value the view holds at that moment.
            Tween tween = DOTween.To(()=>view.alpha, (a)=>{ view.alpha=a;}, alpha, duration).SetEase(Ease.Linear);
            if(callback != null)
            {
                tween.OnComplete(callback);
            }
            return tween;
        }

        public static Tween ShowAnimation(InteractionView view, float duration, TweenCallback callback = null)
        {
            return FadeAnimation(view, 1.0f, duration, callback);
        }

        public static Tween ShowAnimation(InteractionView view, TweenCallback callback = null)
        {
            return ShowAnimation(view, _defaultDuration, callback);
        }

        public static Tween DismissAnimation(InteractionView view, float duration, TweenCallback callback = null)
        {
            return FadeAnimation(view, 0, duration, callback);
        }

        public static Tween DismissAnimation(InteractionView view, TweenCallback callback = null)
        {
            return DismissAnimation(view, _defaultDuration, callback);
        }


        public static Tween FadeAnimation(UIWidget widget, float alpha, float duration, TweenCallback callback = null)
        {
            if (widget == null)
            {
                return DOTween.Sequence();
            }

            Tween tween = DOTween.To(()=>widget.alpha, (a)=>{ widget.alpha=a;}, alpha, duration).SetEase(Ease.Linear);
            if(callback != null)
            {
                tween.OnComplete(callback);
            }
            return tween;
        }

        public static Tween FadeAnimation(UIWidget widget, float alpha, float duration, float delay, TweenCallback callback = null)
        {
            // With a null widget, the delay goes onto the empty Sequence.
            Tween t = FadeAnimation(widget, alpha, duration, callback);
            t.SetDelay(delay);
            return t;
        }

        public static Tween ShowAnimation(UIWidget widget, float duration, TweenCallback callback = null)
        {
            return FadeAnimation(widget, 1.0f, duration, callback);
        }

        public static Tween ShowAnimation(UIWidget widget, float duration, float delay, TweenCallback callback = null)
        {
            return FadeAnimation(widget, 1.0f, duration, delay, callback);
        }

        public static Tween DismissAnimation(UIWidget widget, float duration, TweenCallback callback = null)
        {
            return FadeAnimation(widget, 0f, duration, callback);
        }

        public static Tween DismissAnimation(UIWidget widget, float duration, float delay, TweenCallback callback = null)
        {
            return FadeAnimation(widget, 0f, duration, delay, callback);
        }

    }
}
