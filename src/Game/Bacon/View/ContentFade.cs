/*
 * Animates the alpha of a full-screen texture with DOTween to cover or reveal content. FadeOut
 * raises alpha to 1 and enables the collider so the cover blocks input, and FadeIn lowers alpha to
 * 0 and disables the collider afterwards. Each direction keeps its own tweener, callback chain and
 * completion flag, and starting one direction first forces the other's running tween to its end.
 * Callers poll FadeCompleted to wait until both directions have settled.
 */
using DG.Tweening;
using System;
using UnityEngine;

namespace Game.Bacon.View
{
    public class ContentFade : Engine.Platform.Unity.SingletonBehaviour<ContentFade>
    {
        /// <summary>
        /// These start true so FadeCompleted reports idle before any fade is requested; each Fade
        /// call clears its own flag and its completion path sets it back.
        /// </summary>
        private bool _inCompleted = true;
        private bool _outCompleted = true;

        private UITexture _tex;
        private BoxCollider _col;

        Tweener _inTweener;
        Tweener _outTweener;

        /// <summary>
        /// Calls made while a tween in the same direction is running are appended here rather than
        /// starting a new tween, so all of them fire once that tween finishes.
        /// </summary>
        private event Action _onInCompleted;
        private event Action _onOutCompleted;

        protected override void OnAwake()
        {
            _tex = GetComponent<UITexture>();
            _col = GetComponent<BoxCollider>();
        }

        /// <summary>
        /// 白フェードアウト
        /// </summary>
        public static void WhiteOut(Action oncomplete = null, Single duration = 0.25f)
        {
            // Only RGB changes and the current alpha is kept, so a partly faded cover does not
            // jump in opacity.
            instance._tex.color = new UnityEngine.Color(0.5f, 0.5f, 0.5f, instance._tex.alpha);
            ContentFade.FadeOut(oncomplete, duration);
        }

        /// <summary>
        /// フェードアウト
        /// </summary>
        public static void FadeOut(Action oncomplete = null, Single duration = 0.25f)
        {
            // The flag is cleared before the early return, so a call that only queues its callback
            // still keeps FadeCompleted false until the running tween ends.
            instance._outCompleted = false;

            // A fade-out already under way absorbs this call: its callback joins the chain and the
            // new duration is ignored.
            if (instance._outTweener != null && !instance._outTweener.IsComplete())
            {
                instance._onOutCompleted += oncomplete;
                return;
            }

            if (instance._inTweener != null && !instance._inTweener.IsComplete())
            {
                // Complete() runs the fade-in's OnComplete, so the collider is disabled there and
                // then re-enabled below.
                instance._inTweener.Complete();
            }

            instance._onOutCompleted = oncomplete;
            // Assigning instead of appending drops any leftover callbacks, and the empty lambda
            // keeps the delegate non-null even when oncomplete is null.
            instance._onOutCompleted += () => { };

            instance._col.enabled = true;

            if (0.0f < duration)
            {
                // Time scales with the distance left: from alpha 0.4 with duration 0.25 the tween
                // lasts (1 − 0.4) × 0.25 = 0.15 s.
                instance._outTweener =
                    DOTween.To(
                        (pNewValue) => instance._tex.alpha = pNewValue,
                        instance._tex.alpha,
                        1.0f,
                        (1.0f - instance._tex.alpha) * duration
                        )
                    .OnComplete(() =>
                    {
                        // The tweener is cleared before the callbacks run, so a callback that
                        // starts another fade sees no running tween.
                        instance._outTweener = null;

                        instance._onOutCompleted();
                        instance._outCompleted = true;
                    });
            }
            else
            {
                // A zero or negative duration applies the end state and runs the callbacks
                // synchronously.
                instance._tex.alpha = 1.0f;
                instance._onOutCompleted();
                instance._outCompleted = true;
            }
        }

        /// <summary>
        /// フェードイン
        /// </summary>
        public static void FadeIn(Action oncomplete = null, Single duration = 0.25f)
        {
            instance._inCompleted = false;

            if (instance._inTweener != null && !instance._inTweener.IsComplete())
            {
                instance._onInCompleted += oncomplete;
                return;
            }

            // Forcing an active fade-out to its end runs its callbacks and leaves alpha at 1
            // before the fade-in starts.
            if (instance._outTweener != null && !instance._outTweener.IsComplete())
            {
                instance._outTweener.Complete();
            }

            instance._onInCompleted = oncomplete;
            instance._onInCompleted += () => { };

            if (0.0f < duration)
            {
                instance._inTweener =
                    DOTween.To(
                        (pNewValue) => instance._tex.alpha = pNewValue,
                        instance._tex.alpha,
                        0.0f,
                        instance._tex.alpha * duration
                        )
                    .OnComplete(() =>
                    {
                        instance._inTweener = null;

                        instance._onInCompleted();
                        instance._col.enabled = false;
                        instance._inCompleted = true;
                        // Resets RGB to black after any grey set by WhiteOut.
                        instance._tex.color = new UnityEngine.Color(0f, 0f, 0f, instance._tex.alpha);
                    });
            }
            else
            {
                instance._tex.alpha =
                    0.0f;
                instance._onInCompleted();
                instance._col.enabled = false;
                instance._inCompleted = true;
                instance._tex.color = new UnityEngine.Color(0f, 0f, 0f, instance._tex.alpha);
            }
        }

        /// <summary>
        /// INとOUTとが終了しているか確認
        /// </summary>
        public static Boolean FadeCompleted()
        {
            return instance._outCompleted && instance._inCompleted;
        }
    }
}
