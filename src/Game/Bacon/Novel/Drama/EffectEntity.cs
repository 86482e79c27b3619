/*
 * Entity for mesh-based effects. Its colour is only stored, its fader throws, and ordering shifts
 * the render queue of every child MeshRenderer's material.
 */
using UnityEngine;
using Engine.Platform.Unity;
namespace Game.Bacon.Novel.Drama {
	public class EffectEntity : Entity {
		public EffectEntity() : base() { }

		protected override void Awake() {
			base.Awake();
		}

		public override Color color {
			get;
			set;
		}

		public override IFader fader {
			get {
				throw new System.NotImplementedException("effect fader is not implemented");
			}
		}

		public override void SetOrder(int order, int basement) {
			base.SetOrder(order, basement);
			// For example, order 5 with base 3000 adds 3050 to each shader's default queue.
			int offset = order * 10 + basement;
			foreach(MeshRenderer renderer in this.GetComponentsInChildren<MeshRenderer>()) {
				renderer.material.renderQueue = renderer.material.shader.renderQueue + offset;
			}
		}
	}
}
