/*
 * A block that also plays an item-get effect showing its option sprite when it is removed, before
 * the normal burst.
 */
using System;
using UnityEngine;

using Game.Bacon.Puzzle.Common;
using Game.Bacon.Puzzle.Model;
using Game.Bacon.Puzzle.Effect;
 
using DG.Tweening;
 
namespace Game.Bacon.Puzzle.Block
{
    public class ItemBlock : NormalBlock
    {

        public ItemBlock()
        {
        }

        private void ItemGetAnimation()
        {
            // Without an option sprite there is nothing to show, so only the normal removal runs.
            if (optionSprite == null) {
                return;
            }
            var effect = PuzzleManager<EffectManager>.instance.GetEffect<ItemGetEffect>(EffectFactory.itemGetEffectPath);
            effect.SetSprite(optionSprite.spriteName);
            effect.transform.position = optionSprite.transform.position;
            // Off-screen items still play the effect, but at alpha 0, so it runs unseen.
            if (PuzzleManager<EffectManager>.instance.Visible(optionSprite.transform.position) == true) {
                effect.alpha = 1.0f;
            } else {
                effect.alpha = 0.0f;
            }
            effect.Play();
        }

        public override Tween RemoveAnimation(Action callback = null, float delay = 0.0f)
        {
            ItemGetAnimation();
            return base.RemoveAnimation(callback, delay);
        }

    }
}
