/*
 * A render layer of the drama scene. Each Pane owns a child camera, an Animator, a material fader
 * found under the camera, and a dictionary of the entities placed on it. Setting layer moves the
 * pane's object and its direct children onto Unity layer value+10, limits the camera to that
 * layer, and sets the camera and _targetTexture depth to value-50, so higher panes draw later. The
 * colour and fade methods forward to the fader, and FadeIn and FadeOut are texture fades from 0 to
 * 1 and from 1 to 0.
 */
using UnityEngine;
using Engine.Platform.Unity;

namespace Game.Bacon.Novel.Drama {
    using System.Collections.Generic;
    
    public class Pane : VelroViaBehaviour {

        private const int cameraDepthOffset = -50;
        private const int layerOffset = 10;
        
        private int _layer;
        
        public Dictionary<string, Entity> entityDict;
        
        [SerializeField]
        private Animator _anim;

        [SerializeField]
        private Camera _camera;

        [SerializeField]
        private UITexture _targetTexture;
        private SingleMaterialFader _fader;

        private void Awake() {
            // Awake overwrites the serialized _camera and _anim with the components found at run
            // time.
            _camera = GetComponentInChildren<Camera>();
            _anim = GetComponent<Animator>();
            _fader = _camera.gameObject.GetComponentInChildren<SingleMaterialFader>();
            entityDict = new Dictionary<string, Entity>();
        }

        public List<Entity> EntityListWithType(string type) {
            var list = new List<Entity>();
            foreach(var key in entityDict.Keys) {
                // Matches by substring, so type "chara" also returns entities typed "chara_sub".
                if(entityDict[key].type.Contains(type)) {
                    list.Add(entityDict[key]);
                }
            }
            return list;
        }

        public void Color(Color color, float duration) {
            _fader.ColorFade(color, duration);
        }

        public void FadeStep(float frm, float to, int orientation, float softness, Texture tex, float duration) {
            _fader.TextureFade(tex, frm, to, duration, orientation, softness);
        }

        public void FadeOut(float duration, int orientation, float softness, Texture tex) {
            _fader.TextureFade(tex, 1, 0, duration, orientation, softness);
        }

        public void FadeIn(float duration, int orientation, float softness, Texture tex) {
            _fader.TextureFade(tex, 0, 1, duration, orientation, softness);
        }

        public void Animation(string animation) {
            // Playing layer 0 at normalized time 0 restarts the state from its beginning even if
            // it is already playing.
            _anim.Play(animation, 0, 0);
        }

        public Camera cam {
            get {
                return _camera;
            }
        }

        public UITexture targetTexture {
            get {
                return _targetTexture;
            }
        }

        public int layer {
            get {
                return _layer;
            }
            // Example: layer 2 puts the objects on Unity layer 12, with culling mask 1<<12 = 4096
            // and a camera and texture depth of -48. Only direct children are moved, not deeper
            // descendants, and Unity's layers run from 0 to 31, so the value must stay within -10
            // to 21.
            set {
                _layer = value;
                gameObject.layer = value  + layerOffset;
                _camera.depth = _layer + cameraDepthOffset;
                _camera.cullingMask = 1 << (_layer + layerOffset);
                _targetTexture.depth = _layer + cameraDepthOffset;
                foreach(Transform child in gameObject.transform) {
                    child.gameObject.layer = _layer + layerOffset;
                }
            }
        }
    }
}
