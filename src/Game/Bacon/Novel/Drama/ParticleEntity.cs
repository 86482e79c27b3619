/*
 * Entity for particle effects. Its colour is a plain stored value that does not touch the
 * particles. SetOrder sets each child particle renderer's render queue and layer, and unlike the
 * base it neither stores the order nor moves z.
 */
using UnityEngine;
using Engine.Platform.Unity;
using System;

namespace Game.Bacon.Novel.Drama {
    public class ParticleEntity : Entity {

        protected override void Awake() {
            base.Awake();
        }

        public override Color color {
            get;
            set;
        }

        public override IFader fader {
            get {
                throw new NotImplementedException("effect fader is not implemented");
            }
        }

        public override void SetOrder(int order, int basement) {
            foreach(var particle in GetComponentsInChildren<ParticleSystemRenderer>()) {
                // Accessing material gives each renderer its own material copy in Unity, so the
                // queue set here affects only this effect. The queue uses the same order*10+base
                // formula as Entity.
                particle.material.shader = Shader.Find(particle.material.shader.name);
                particle.material.renderQueue = order * 10 + basement;
                // The particles take the layer of the parent object, so they are drawn by a camera
                // that culls to that layer.
                particle.gameObject.layer = gameObject.transform.parent.gameObject.layer;
            }
        }
        
    }
}
