/*
 * Four directional particle systems played with the same draw call and stopped together through
 * the ParticleEffect helpers.
 */
using UnityEngine;
using DG.Tweening;
using Game.Bacon.Puzzle;
using Game.Bacon.Puzzle.Block;
using Game.Bacon.Puzzle.Type;
using Game.Bacon.Puzzle.Common;
using Game.Bacon.Puzzle.Effect;

namespace Game.Bacon.Puzzle.Effect {
	public class CrossBurstEffect : ParticleEffect {

		[SerializeField]
		ParticleSystem _up;
		[SerializeField]
		ParticleSystem _down;
		[SerializeField]
		ParticleSystem _right;
		[SerializeField]
		ParticleSystem _left;

		#region MonoBehaviour Function

		void Start() {
		}

		void Update() {
			// onStop is raised on each frame in which none of the four is alive, with a null
			// system counting as not alive.
			if(!CheckAlive(_up) && !CheckAlive(_down) && !CheckAlive(_right) && !CheckAlive(_left)) {
				if(onStop != null) onStop(this);
			}
		}

		bool CheckAlive(ParticleSystem p) {
			if(p != null) {
				return p.IsAlive();
			}
			return false;
		}

		#endregion

		#region Override

		public override void Play(UIDrawCall drawCall) {
			PlayParticle(_up, drawCall);
			PlayParticle(_down, drawCall);
			PlayParticle(_right, drawCall);
			PlayParticle(_left, drawCall);
		}

		public override void Stop() {
			StopParticle(_up);
			StopParticle(_down);
			StopParticle(_right);
			StopParticle(_left);
		}
		#endregion
	}
}
