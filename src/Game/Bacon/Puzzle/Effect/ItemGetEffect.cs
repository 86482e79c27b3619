/*
 * Plays a one-shot pop on the sprite with a DOTween sequence instead of the base frame animation,
 * then hands itself back through onStop.
 */
using UnityEngine;
using DG.Tweening;

namespace Game.Bacon.Puzzle.Effect
{
    public class ItemGetEffect : SpriteEffect
    {
        private Tween _tween;

        public override void Play(UIDrawCall drawCall)
        {
            // Kills any running sequence so a replay does not stack two; killing does not run that
            // sequence's OnComplete.
            if (_tween != null)
            {
                _tween.Kill();
            }

            // Writes the sprite directly, bypassing the hidden check in the base alpha property.
            _sprite.alpha = 1f;

            Sequence seq = DOTween.Sequence();

            Tween tween0 = _sprite.transform.DOScale(new Vector3(3f, 3f, 3f), 0.25f).SetEase(Ease.OutSine);
            Tween tween1 = _sprite.transform.DOScale(new Vector3(3.5f, 3.5f, 3.5f), 0.3f).SetEase(Ease.Linear);
            Tween tween4 = DOTween.To(() => _sprite.alpha, (a) => { _sprite.alpha = a; }, 0f, 0.3f).SetEase(Ease.Linear);

            // Timeline: from 0 to 0.25 s it scales to 3 with OutSine, then from 0.25 to 0.55 s it
            // grows to 3.5 while alpha fades from 1 to 0.
            seq.Append(tween0);

            seq.Insert(0.25f, tween1);
            seq.Insert(0.25f, tween4);

            seq.OnComplete(() =>
            {
                // Scale is reset to one so the next play starts growing from normal size.
                _sprite.transform.localScale = Vector3.one;

                if (onStop != null)
                {
                    onStop(this);
                }
            });

            _tween = seq;
        }

        public override void Play()
        {
            Play(null);
        }

        public override void Stop()
        {
            if (_tween != null)
            {
                _tween.Kill();
            }

            if (_sprite != null)
            {
                _sprite.alpha = 0f;
            }

            // Clears onComplete without calling it, unlike the base Stop, which invokes it first.
            onComplete = null;
        }
    }
}
