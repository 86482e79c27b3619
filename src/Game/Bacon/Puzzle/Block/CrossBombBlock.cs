/*
 * A chainable block that plays an extra cross-shaped burst particle when removed.
 */
using System;
using UnityEngine;

using Game.Bacon.Puzzle.Common;
using Game.Bacon.Puzzle.Model;
using Game.Bacon.Puzzle.Effect;
using Game.Bacon.Puzzle.Sound;
 
namespace Game.Bacon.Puzzle.Block
{
    public class CrossBombBlock : NormalBlock
    {

        public CrossBombBlock()
        {
        }

        public override bool chainable {
            get { return true; }

        }

        private void PlayRemoveParticle()
        {
            PuzzleManager<EffectManager>.instance.PlayEffect(EffectFactory.crossBurstEffectPath, transform.position);
        }

        /// <summary>
        /// The particle starts at call time, before any delay, while the base burst effect waits
        /// for the delay to pass.
        /// </summary>
        public override DG.Tweening.Tween RemoveAnimation(Action callback = null, float delay = 0.0f)
        {
            PlayRemoveParticle();
            return base.RemoveAnimation(callback, delay);
        }
    }
}
