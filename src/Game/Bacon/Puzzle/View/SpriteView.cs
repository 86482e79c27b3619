/*
 * Wraps one NGUI sprite with setters that do nothing when the sprite is null, plus an endless
 * rotation. StartAnimation builds a looping DOTween sequence that replaces any earlier one, and
 * StopAnimation kills it. The sprite is left at whatever angle it had reached.
 */
using Engine.Platform.Unity;
using Engine.Platform.Unity.NGUI;
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;

namespace Game.Bacon.Puzzle.View
{
    public class SpriteView : InteractionView
    {
        private Tween _tween;

        [SerializeField] private UISprite _sprite;

        public void SetSpriteColor(Color color)
        {
            if (_sprite != null)
            {
                _sprite.color = color;
            }
        }
        
        public void SetSprite(string spriteName)
        {
            if (_sprite != null)
            {
                _sprite.spriteName = spriteName;
            }
        }
        
        public void Show()
        {
            if (_sprite == null)
            {
                return;
            }
            _sprite.alpha = 1f;
        }

        public void Dismiss()
        {
            if (_sprite == null)
            {
                return;
            }
            _sprite.alpha = 0f;
        }

        public void StartAnimation(bool reverse = false)
        {
            if (_sprite != null)
            {
                RotateTween(_sprite, reverse);
            }
        }

        public void StopAnimation()
        {
            if (_tween != null)
            {
                // Passing false means the tween is not completed, so the sprite stays at its
                // current angle.
                _tween.Kill(false);
            }
        }

        private Tween RotateTween(UIWidget widget, bool reverse = false)
        {
            Sequence sequence = DOTween.Sequence();
            
            // A null widget gets back an empty sequence, and the stored tween is left alone.
            if (widget == null)
            {
                return sequence;
            }
            if (_tween != null)
            {
                // The previous rotation is killed so two tweens never drive the same transform.
                _tween.Kill(false);
            }

            // Two linear 2-second steps, to 180 and then 360 degrees (negated when reverse is
            // set), give one full turn per 4-second loop. FastBeyond360 keeps the target angles as
            // given instead of wrapping them to the shortest path.
            float rotate = 180;
            if (reverse)
            {
                rotate = -rotate;
            }
            sequence.Append(widget.transform
                .DOLocalRotate(new Vector3(0, 0, rotate), 2f, RotateMode.FastBeyond360).SetEase(Ease.Linear));    
            sequence.Append(widget.transform
                .DOLocalRotate(new Vector3(0, 0, rotate * 2), 2f, RotateMode.FastBeyond360).SetEase(Ease.Linear));
            // With -1 the sequence repeats until StopAnimation or the next StartAnimation kills
            // it.
            sequence.SetLoops(-1);
            _tween = sequence;
            return sequence;
        }
    }
}
