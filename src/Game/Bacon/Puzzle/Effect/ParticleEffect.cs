/*
 * Wraps a ParticleSystem on the same object as a pooled effect: Play starts it, Stop stops it, and
 * Update reports completion through onStop once the system is no longer alive.
 */
using UnityEngine;

namespace Game.Bacon.Puzzle.Effect
{
    public class ParticleEffect : Effect 
    {
        private ParticleSystem _particle;
    
        void Awake()
        {
            // Keeps a system already assigned; otherwise looks one up on this object.
            if (_particle == null)
            {
                _particle = GetComponent<ParticleSystem>();
            }
        }
	
        void Start()
        {
        }
	
        void Update()
        {
            // Checked every frame while the object is active; when onStop returns the effect to
            // EffectManager, the object is deactivated, which ends these Update calls.
            if (_particle != null && _particle.IsAlive() == false)
            {
                if (onStop != null)
                {
                    onStop(this);
                }
            }
        }

        public override void Play(UIDrawCall drawCall)
        {
            PlayParticle(_particle, drawCall);
        }

        public override void Play()
        {
            PlayParticle(_particle);
        }

        public override void Stop()
        {
            StopParticle(_particle);
        }

        public virtual void PlayParticle(ParticleSystem particle, UIDrawCall drawCall = null)
        {
            if (particle == null)
            {
                return;
            }
            
            particle.Play();
            
            // The render queue is raised to one above the UI draw call's so the particles draw
            // after that UI layer; with no draw call the material's queue is left as it is.
            ParticleSystemRenderer renderer = particle.gameObject.GetComponent<ParticleSystemRenderer>();
            if (renderer != null && drawCall != null)
            {
                renderer.material.renderQueue = drawCall.renderQueue + 1;
            }
        }
        
        public virtual void StopParticle(ParticleSystem particle)
        {
            if (particle != null)
            {
                particle.Stop();
            }
        }
    }
}
