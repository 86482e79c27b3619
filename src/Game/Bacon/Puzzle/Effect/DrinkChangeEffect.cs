/*
 * A sprite that flies from the effect's own position to a set target, then grows to 1.2 scale and
 * shrinks to 0. onComplete fires when the flight ends at 0.5 s and onStop when the whole sequence
 * ends at 0.9 s, so a caller can react on arrival while the shrink still plays.
 */
using UnityEngine;
using DG.Tweening;
using Game.Bacon.Puzzle;
using Game.Bacon.Puzzle.Block;
using Game.Bacon.Puzzle.Type;
using Game.Bacon.Puzzle.Common;
using Game.Bacon.Puzzle.Effect;

namespace Game.Bacon.Puzzle.Effect {
	public class DrinkChangeEffect : SpriteEffect {

		#region Member Value

		Tween _tween;

		/// <summary>
		/// Stays at the world origin unless SetTargetPosition is called before Play.
		/// </summary>
		Vector3 _targetPosition = Vector3.zero;

		#endregion

		#region Tween Function

		Tween ScaleAnimation(float scale) {
			if(_sprite == null) return DOTween.Sequence();
			var tween = _sprite.transform
				.DOScale(new Vector3(scale, scale, scale), 0.2f)
				.SetEase(Ease.OutSine);
			return tween;
		}

		#endregion

		public void SetTargetPosition(Vector3 position) {
			_targetPosition = position;
		}

		#region Overrride
		public override void Play(UIDrawCall drawCall) {

			// kill tween
			if(_tween != null) _tween.Kill();

			// Reset because the previous run ended at scale 0 and Stop leaves alpha at 0.
			_sprite.alpha = 1f;
			_sprite.transform.localScale = Vector3.one;
			// A pooled effect's sprite still sits where its last flight ended.
			_sprite.transform.position = transform.position;

			var seq = DOTween.Sequence();
			var tween1 = _sprite.transform
				.DOMove(_targetPosition, 0.5f)
				.SetEase(Ease.OutSine);
			tween1.OnComplete(
						() => {
							if(onComplete != null) {
								onComplete(this);
							}
						}
					);
			var tween2 = ScaleAnimation(1.2f);
			var tween3 = ScaleAnimation(0.0f);

			seq.Append(tween1);
			seq.Append(tween2);
			seq.Append(tween3);

			seq.OnComplete(
						() => {
							if(onStop != null) {
								onStop(this);
							}
						}
					);

			// set member value
			_tween = seq;

		}

		public override void Play() {
			Play(null);
		}

		/// <summary>
		/// DOTween's Kill does not run completion callbacks by default, so a stopped effect raises
		/// neither onComplete nor onStop.
		/// </summary>
		public override void Stop() {

			// kill tween
			if(_tween != null) _tween.Kill();

			if(_sprite != null) {
				_sprite.alpha = 0f;
			}
			onComplete = null;
		}
		#endregion
	}
}
