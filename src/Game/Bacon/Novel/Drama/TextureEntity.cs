/*
 * Entity drawn by one UITexture: its colour reads and writes that texture's tint, and its fader is
 * the SingleMaterialFader found under it. Replace cross-fades from another TextureEntity. The old
 * entity fades to transparent over 0.25 seconds and is destroyed when its fade completes, while
 * this one starts as transparent mid grey and fades in to opaque over the same time.
 */
using UnityEngine;
using Engine.Platform.Unity;

namespace Game.Bacon.Novel.Drama {
    using System;
    
    public class TextureEntity : Entity {

        private UITexture _tex;

        protected override void Awake() {
            base.Awake();
            _tex = GetComponentInChildren<UITexture>();
            _fader = GetComponentInChildren<SingleMaterialFader>();
        }

        public UITexture tex {
            get {
                return _tex;
            }
        }

        public override Color color {
            get {
                return _tex.color;
            }
            set {
                _tex.color = value;
                // MarkAsChanged makes NGUI redraw with the new tint.
                _tex.MarkAsChanged();
            }
        }

        public override IFader fader {
            get {
                return _fader;
            }
        }

        public override void Replace(Entity original) {
            // Only an exact TextureEntity is replaced; any other entity, subclasses included, is
            // left as it is.
            if(original.GetType() != typeof(TextureEntity)) {
                return;
            }

            Color tmp = original.color;
            // Keeping the old tint with alpha 0 fades only the opacity, not the hue.
            tmp.a = 0;

            original.fader.ColorFade(tmp, .25f, OnReplaceComplete(original));
            
            color = new Color(.5f, .5f, .5f, 0);
            fader.ColorFade(new Color(.5f, .5f, .5f, 1), .25f);
        }

        Action OnReplaceComplete(Entity remove_target) {
            return () => {
                UnityEngine.Object.Destroy(remove_target.gameObject);
            };
        }
    }
}
