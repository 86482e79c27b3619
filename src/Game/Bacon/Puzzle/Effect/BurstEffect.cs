/*
 * A pooled sprite burst. Play scales the sprite to 1.5 with a DOTween sequence while the base
 * sprite animation restarts. Update drifts toward an optional target and hides the effect whenever
 * EffectManager reports the position as not visible. Stop hides the sprite and fires onComplete
 * once.
 */
using UnityEngine;
using DG.Tweening;
using Game.Bacon.Puzzle;
using Game.Bacon.Puzzle.Block;
using Game.Bacon.Puzzle.Type;
using Game.Bacon.Puzzle.Common;
using Game.Bacon.Puzzle.Effect;

namespace Game.Bacon.Puzzle.Effect {
	public class BurstEffect : SpriteEffect {

		#region Member Value

		bool _isPlaying;
		Transform _target;
		Tween _tween;

		#endregion

		#region Property

		public Transform target { set { _target = value; } }

		#endregion

		#region MonoBehaviour Function

		void Update() {
			if(_isPlaying) {
				if(_target == null) {
					alpha = PuzzleManager<EffectManager>.instance.Visible(transform.position) ? 1f : 0f;
				} else {
					// Moves 10% of the remaining gap each frame, so the distance decays
					// geometrically: 100 units becomes 90, then 81. The new position has z set to
					// 0.
					var dx = (_target.position.x - transform.position.x) * 0.1f;
					var dy = (_target.position.y - transform.position.y) * 0.1f;
					transform.position = new Vector3(transform.position.x + dx, transform.position.y + dy);
					alpha = PuzzleManager<EffectManager>.instance.Visible(_target.position) ? 1f : 0f;
				}
			}
		}


		#endregion

		#region Overrride

		public override void Play(UIDrawCall drawCall) {
			// Killing the previous tween keeps a replayed pooled instance from running two scale
			// tweens at once.
			if(_tween != null) _tween.Kill();
			var seq = DOTween.Sequence();
			var tween = _sprite.transform
				.DOScale(new Vector3(1.5f, 1.5f, 1.5f), 0.25f)
				.SetEase(Ease.OutSine);
			seq.Append(tween);
			seq.OnComplete(
						() => {
							_sprite.transform.localScale = Vector3.one;
						}
					);
			_tween = seq;

			// set member value
			_isPlaying = true;
			_frameCount = 0;

			PlaySpriteAnimation();
		}

		public override void Play() {
			Play(null);
		}

		public override void Stop() {
			_isPlaying = false;

			// kill tween
			if(_tween != null) _tween.Kill();

			if(_sprite != null) {
				_sprite.alpha = 0f;
			}

			// call event
			if(onComplete != null) {
				onComplete(this);
			}
			// Cleared after the call so a pooled instance reused later cannot fire the previous
			// owner's callback.
			onComplete = null;

			_target = null;
		}
		#endregion
	}
}
