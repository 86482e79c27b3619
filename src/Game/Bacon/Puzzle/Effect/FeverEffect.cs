/*
 * Drives a fever display made of two instances built from prefabs assigned on the component. Init
 * has to run before Play or Stop: it instantiates both prefabs, passes each to ResetTo with this
 * object, and takes the particle system and its renderer from the background instance. Play
 * switches both instances on and starts the particle, and Stop halts the particle and switches
 * both off.
 */
using UnityEngine;
using Engine.Platform.Unity;

namespace Game.Bacon.Puzzle.Effect
{
    public class FeverEffect : MonoBehaviour
    {
        public UIWidget widget;
        public GameObject feverEffectPrefab;
        public GameObject feverBgEffectPrefab;

        private GameObject _feverEffect;
        private GameObject _feverBgEffect;

        private ParticleSystem _particle;
        private ParticleSystemRenderer _renderer;
        
        void Start()
        {
        }

        public void Init()
        {
            // If either prefab is unassigned, nothing is created, and Play and Stop then do
            // nothing because every field they touch is null-checked.
            if (feverEffectPrefab == null || feverBgEffectPrefab == null)
            {
                return;
            }

            GameObject feverEffectObj = GameObject.Instantiate(feverEffectPrefab) as GameObject;
            feverEffectObj.transform.ResetTo(this.gameObject);
            _feverEffect = feverEffectObj;

            GameObject feverBgEffectObj = GameObject.Instantiate(feverBgEffectPrefab) as GameObject;
            feverBgEffectObj.transform.ResetTo(this.gameObject);
            _feverBgEffect = feverBgEffectObj;

            ParticleSystem particle = feverBgEffectObj.GetComponent<ParticleSystem>();
            _particle = particle;

            ParticleSystemRenderer particleRenderer = feverBgEffectObj.GetComponent<ParticleSystemRenderer>();
            _renderer = particleRenderer;
        }

        public void Play(UIDrawCall drawCall)
        {
            if (_feverEffect != null)
            {
                _feverEffect.gameObject.SetActive(true);
            }

            if (_feverBgEffect != null)
            {
                _feverBgEffect.gameObject.SetActive(true);
            }

            if (_particle != null)
            {
                _particle.Play();
            }

            // The background particle's render queue is set one above the UI draw call's queue so
            // it draws after that UI layer; for a queue of 3000 it becomes 3001.
            if (_renderer != null && drawCall != null)
            {
                _renderer.material.renderQueue = drawCall.renderQueue + 1;
            }
        }

        public void Stop()
        {
            if (_particle != null)
            {
                _particle.Stop();
            }

            if (_feverEffect != null)
            {
                _feverEffect.gameObject.SetActive(false);
            }

            if (_feverBgEffect != null)
            {
                _feverBgEffect.gameObject.SetActive(false);
            }
        }
    }
}
