/*
 * A drink block that bursts with drink-specific sprites and charges up when changed by a special
 * drink match. It never scales on press, release or dismissal, because ScaleAnimation returns an
 * empty sequence.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using DG.Tweening;
 
using Game.Bacon.Puzzle.Common;
using Game.Bacon.Puzzle.Model;
using Game.Bacon.Puzzle.Type;
using Game.Bacon.Puzzle.Effect;
using Game.Bacon.Puzzle.Sound;

namespace Game.Bacon.Puzzle.Block
{
    public class DrinkBlock : NormalBlock
    {

        public DrinkBlock()
        {
        }

        /// <summary>
        /// Builds 15 names: the prefix, an underscore, and the index padded to two digits. For
        /// example, 0 gives _00, 9 gives _09 and 14 gives _14.
        /// </summary>
        public static List<string> GetChargeSpriteNames()
        {
            string prefix = "puzzle_sprite_enegydrink";
            int count = 15;
            List<string> list = new List<string>();
            for (int i = 0; i < count; ++i) {
                string spriteName = prefix + "_" + i.ToString().PadLeft(2, '0');
                list.Add(spriteName);
            }
            return list;
        }

        protected override void PlayRemoveEffect(Transform target = null, Action onComplete = null)
        {
            sprite.alpha = 0.0f;
            // Unlike NormalBlock, no effect target is set, so the burst is not aimed at a bomb
            // even when one caused the match.
            var effect = PuzzleManager<EffectManager>.instance.GetEffect<BurstEffect>(EffectFactory.burstEffectPath);
            effect.SetSpriteNames(BlockType.Drink.GetDrinkRemoveSpriteNames());
            effect.transform.position = transform.position;
            effect.hidden = false;
            effect.alpha = 1.0f;
            effect.onComplete = (obj) => {
                if (onComplete != null) {
                    onComplete();
                }
            };
            effect.Play();
        }

        private void ChargeAnimation()
        {
            if (_poyonTween != null) {
                _poyonTween.Kill(false);
            }
            sprite.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        }

        /// <summary>
        /// Unlike CharacterBlock, it bursts at its current scale. Fall completion is detached so
        /// that a landing cannot reset the state after Burst.
        /// </summary>
        public override void MatchBlock(MatchDescription description = null, Action callback = null)
        {
            if (state != BlockState.Match) {
                return;
            }
            if (_fallTween != null) {
                _fallTween.OnComplete(null);
            }
            SetState(BlockState.Burst);
            RemoveAnimation(callback);
        }

        /// <summary>
        /// Acts only in Change state. For a Special drink match it plays the sound, enlarges the
        /// sprite to 1.5 and runs the charge effect, calling back when that effect ends. Any other
        /// description calls back immediately.
        /// </summary>
        public override void ChangeBlock(MatchDescription description, Action callback = null)
        {
            if (state != BlockState.Change) {
                return;
            }
            if (description.blockType == BlockType.Drink && description.matchType == MatchType.Special) {
                var sound = PuzzleManager<SoundManager>.instance;
                sound.PlaySE(SEType.EffectEnergyDrink, 1, false, 0.1f);
                ChargeAnimation();
                EffectFactory.PlayChargeEffect(this, true, () => {
                    if (callback != null) {
                        callback();
                    }
                });
            } else {
                if (callback != null) {
                    callback();
                }
            }
        }

        /// <summary>
        /// Callers still get a tween they can chain, but press, release and DismissAnimation cause
        /// no visible scaling.
        /// </summary>
        public override Tween ScaleAnimation(float scale)
        {
            return DOTween.Sequence();
        }
        
    }
}
