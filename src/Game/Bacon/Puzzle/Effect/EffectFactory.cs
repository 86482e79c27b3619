/*
 * Holds the prefab path for each effect type and wraps EffectManager's pools. PreEnqueueEffect
 * fills the pools up front. Each static Play method takes an instance with GetEffect, positions
 * and configures it, and adapts the caller's parameterless callback to the effect's onComplete.
 * When that callback runs depends on the effect: Burst and Charge raise onComplete from Stop,
 * while DrinkChange raises it when its flight ends.
 */
using UnityEngine;
using DG.Tweening;

using Game.Bacon;
using Game.Bacon.Puzzle.Block;
using Game.Bacon.Puzzle.Type;
using Game.Bacon.Puzzle.Common;

namespace Game.Bacon.Puzzle.Effect {
	public class EffectFactory : PuzzleManager<EffectFactory> {

		public static readonly string burstEffectPath = "Prefabs/Effects/Burst";
		public static readonly string drinkEffectPath = "Prefabs/Effects/DrinkChange";
		public static readonly string chargeEffectPath = "Prefabs/Effects/Charge";
		public static readonly string crossBurstEffectPath = "Prefabs/Effects/CrossBurst";
		public static readonly string itemGetEffectPath = "Prefabs/Effects/ItemGet";
		public static readonly string spriteEffectPath = "Prefabs/Effects/SpriteEffect";

		public override void Init(Model.PuzzleRuleModel puzzleRule) {
			base.Init(puzzleRule);

		}

		public void PreEnqueueEffect() {
			var em = PuzzleManager<EffectManager>.instance;
			// Pool sizes use one burst per block and half as many charges by integer division (49
			// blocks gives 24), with fixed counts for the rest; this reads _puzzleRule.blockNum.
			em.PreEnqueueEffect<BurstEffect>(burstEffectPath, _puzzleRule.blockNum);
			em.PreEnqueueEffect<DrinkChangeEffect>(drinkEffectPath, 3);
			em.PreEnqueueEffect<ChargeEffect>(chargeEffectPath, _puzzleRule.blockNum / 2);
			em.PreEnqueueEffect<CrossBurstEffect>(crossBurstEffectPath, 10);
			em.PreEnqueueEffect<ItemGetEffect>(itemGetEffectPath, 10);
			em.PreEnqueueEffect<SpriteEffect>(spriteEffectPath, 10);
		}


		#region Spawn Effect

		public static void PlayChargeEffect(NormalBlock block, bool hidden = false, System.Action onComplete = null) {
			var effect = PuzzleManager<EffectManager>.instance.GetEffect<ChargeEffect>(chargeEffectPath);
			effect.SetSpriteNames(DrinkBlock.GetChargeSpriteNames());
			// The effect starts on the block, and because ChargeEffect.Update copies the target's
			// position each frame, it keeps following the block as it moves.
			effect.transform.position = block.transform.position;
			effect.target = block.transform;
			effect.hidden = hidden;
			effect.alpha = 1f;
			// The effect instance passed to onComplete is discarded, and a null callback is simply
			// skipped.
			effect.onComplete = (obj) => {
                if(onComplete != null) onComplete();
            };
			effect.Play();
		}

		public static void PlayDrinkChangeEffect(NormalBlock block, System.Action onComplete = null) {
			var effect = PuzzleManager<EffectManager>.instance.GetEffect<DrinkChangeEffect>(drinkEffectPath);
			effect.SetTargetPosition(block.transform.position);
			// Starts at a fixed local position and flies to the block's world position as captured
			// now, so later movement of the block is not tracked.
			effect.transform.localPosition = new Vector3(-273f, 383f);
			effect.onComplete = (obj) => {
                if(onComplete != null) onComplete();
            };
			effect.Play();
		}

		public static void PlayRemoveEffect(NormalBlock block, System.Action onComplete = null) {
			var effect = PuzzleManager<EffectManager>.instance.GetEffect<BurstEffect>(burstEffectPath);
			effect.SetSpriteNames(block.color.GetSpriteNames());
			effect.transform.position = block.transform.position;
			effect.hidden = false;
			effect.alpha = 1f;
			effect.onComplete = (obj) => {
                if(onComplete != null) onComplete();
            };
			effect.Play();
		}

		/// <summary>
		/// Uses the same charge sprites but a separate target; from its first Update the effect
		/// sits on that target instead of the block.
		/// </summary>
		public static void PlayUniteEffect(NormalBlock block, Transform target, System.Action onComplete = null) {
			var effect = PuzzleManager<EffectManager>.instance.GetEffect<ChargeEffect>(chargeEffectPath);
			effect.SetSpriteNames(DrinkBlock.GetChargeSpriteNames());
			effect.transform.position = block.transform.position;
			effect.target = target;
			effect.onComplete = (obj) => {
                if(onComplete != null) onComplete();
            };
			effect.Play();
		}
		#endregion
	}
}
