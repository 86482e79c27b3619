/*
 * Base for puzzle effects with a string key, an onStop callback that receives the effect, and
 * virtual Play and Stop methods that do nothing unless a subclass overrides them.
 */
using UnityEngine;
using Game.Bacon;
using Game.Bacon.Puzzle.Model;
using Game.Bacon.Puzzle.Common;


namespace Game.Bacon.Puzzle.Effect {
	public class Effect : MonoBehaviour, IEffect {

		protected string _key;

		public System.Action<Effect> onStop;

		public virtual string key {
			get { return _key; }
			set { _key = value; }
		}

		public virtual void Play(UIDrawCall drawCall) { }
		public virtual void Play() { }
		public virtual void Stop() { }

	}
}
