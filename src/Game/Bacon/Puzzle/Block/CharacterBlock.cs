/*
 * A block bound to a character id that cannot chain and bursts with a character-specific sprite
 * effect. MatchBlock acts only in Match state and ignores the description. Every match therefore
 * removes it at once with no distance delay, after the sprite is pinned at 1.5 scale.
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
    public class CharacterBlock : NormalBlock
    {

        private string _targetCharaId = "2";

        public string targetCharaId {
            get {
                return _targetCharaId;
            }
        }

        public CharacterBlock(string targetCharaId)
        {
            _targetCharaId = targetCharaId;
        }

        public override bool chainable {
            get { return false; }
        }

        /// <summary>
        /// Hides the block's own sprite and plays a SpriteEffect at 1.5 scale at its position.
        /// onComplete runs when the effect ends; RemoveAnimation uses it to set Remove state and
        /// call back.
        /// </summary>
        protected override void PlayRemoveEffect(Transform target = null, Action onComplete = null)
        {
            sprite.alpha = 0.0f;
            var effect = PuzzleManager<EffectManager>.instance.GetEffect<SpriteEffect>(EffectFactory.spriteEffectPath);
            effect.SetSpriteNames(BlockType.Character.GetTargetRemoveSpriteNames(targetCharaId));
            effect.transform.position = transform.position;
            effect.transform.localScale = Vector3.one * 1.5f;
            effect.hidden = false;
            effect.alpha = 1.0f;
            effect.onComplete = (obj) => {
                if (onComplete != null) {
                    onComplete();
                }
            };
            effect.Play();
        }

        /// <summary>
        /// Stops the landing bounce first so it cannot overwrite the 1.5 scale.
        /// </summary>
        private void ChargeAnimation()
        {
            if (_poyonTween != null) {
                _poyonTween.Kill(false);
            }
            sprite.transform.localScale = Vector3.one * 1.5f;
        }

        public override void MatchBlock(MatchDescription description = null, Action callback = null)
        {
            if (state != BlockState.Match) {
                return;
            }
            // Clearing the fall tween's completion stops a pending landing from setting Wait and
            // bouncing after the burst has begun.
            if (_fallTween != null) {
                _fallTween.OnComplete(null);
            }
            SetState(BlockState.Burst);
            ChargeAnimation();
            RemoveAnimation(callback);
        }
    }
}
