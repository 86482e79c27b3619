/*
 * A bomb variant of NormalBlock that always reports itself chainable and appears with a pop. The
 * sprite starts invisible at 0.3 scale and grows to 1.4 over 0.3 s while fading in. It then
 * settles to 1.0 over 0.2 s, for 0.5 s in all.
 */
using System;
using UnityEngine;

using DG.Tweening;
 
using Game.Bacon.Puzzle.Common;
using Game.Bacon.Puzzle.Model;
using Game.Bacon.Puzzle.Type;
using Game.Bacon.Puzzle.Effect;
using Game.Bacon.Puzzle.Sound;

namespace Game.Bacon.Puzzle.Block
{
    public class BombBlock : NormalBlock
    {

        public BombBlock()
        {
        }
        public override bool chainable {
            get { return true; }

        }

        public override Tween ShowAnimation(Action callback = null)
        {
            Sequence sequence = DOTween.Sequence();

            if (sprite == null) {
                return sequence;
            }

            // A running show tween is killed without completing. This keeps two appearances from
            // driving the scale at once, and the old callback does not fire.
            if (_showTween != null) {
                _showTween.Kill(false);
            }

            sprite.transform.localScale = Vector3.one * 0.3f;
            sprite.alpha = 0.0f;

            Tween alphaTween = DOTween.To(() => {
                return sprite.alpha;
            }, (x) => {
                sprite.alpha = x;
            }, 1.0f, 0.3f)
                              .SetEase(Ease.OutSine);
            sequence.Append(sprite.transform.DOScale(new Vector3(1.4f, 1.4f, 1.4f), 0.3f).SetEase(Ease.OutSine));
            sequence.Append(sprite.transform.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack));
            // Inserting at time 0 runs the fade alongside the first scale step instead of after
            // the whole sequence.
            sequence.Insert(0.0f, alphaTween);

            sequence.OnComplete(() => {
                if (callback != null) {
                    callback();
                }
            });

            _showTween = sequence;

            return sequence;
        }
    }
}
