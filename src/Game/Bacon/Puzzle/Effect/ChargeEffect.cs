/*
 * A sprite effect that, while playing, snaps to its target's position every frame and shows or
 * hides itself by EffectManager's visibility test; with no target it stays where it was placed.
 * Play only restarts the base sprite animation from frame 0. Stop hides the sprite, fires
 * onComplete once and drops the target.
 */
using UnityEngine;
using DG.Tweening;
using Game.Bacon.Puzzle;
using Game.Bacon.Puzzle.Block;
using Game.Bacon.Puzzle.Type;
using Game.Bacon.Puzzle.Common;
using Game.Bacon.Puzzle.Effect;

namespace Game.Bacon.Puzzle.Effect {
	public class ChargeEffect : SpriteEffect {
		#region Member Value

		bool _isPlaying;
		Transform _target;

		#endregion

		#region Property

		public Transform target { set { _target = value; } }

		#endregion

		#region MonoBehaviour Function

		void Update() {
			if(_isPlaying && _target != null) {
				transform.position = _target.position;
				alpha = PuzzleManager<EffectManager>.instance.Visible(_target.position) ? 1f : 0f;
			}
		}


		#endregion

		#region Overrride

		public override void Play(UIDrawCall drawCall) {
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

			if(_sprite != null) {
				_sprite.alpha = 0f;
			}

			// call event
			if(onComplete != null) {
				onComplete(this);
			}
			onComplete = null;

			_target = null;
		}
		#endregion
	}
}
