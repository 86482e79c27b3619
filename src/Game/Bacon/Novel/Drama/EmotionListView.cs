/*
 * Manages one character's set of expressions and overlay textures. On Awake it collects every
 * UITexture under optionContainer and every IEmotionView among its children, inactive ones
 * included, hides the overlays, initialises the expressions and then shows the default expression.
 * SetEmo activates the views whose EmotionName matches and hides the rest, carrying the current
 * eye and mouth state over to the new view so a switch keeps the face's pose. Overlays are looked
 * up by GameObject name and can be shown, hidden or toggled, and setting color pushes one tint to
 * every expression and overlay.
 */
namespace Game.Bacon.Novel.Drama {
    using UnityEngine;
    using System.Collections.Generic;
    
    public class EmotionListView : MonoBehaviour, IEmotionListView {
        #region IEmotionListView implementation

        /// <summary>
        /// The view last activated by SetEmo; it is null until a key first matches, which makes
        /// SetEmo fall back to its default eye and mouth states.
        /// </summary>
        private IEmotionView _currentEmo = null;
        private Color _color;

        [SerializeField]
        private Transform optionContainer;

        [SerializeField]
        private string _defaultEmotionName;

        private List<UITexture> _optionList;
        private List<IEmotionView> _emoList;

        private void Awake() {
            _optionList = new List<UITexture>();
            // Passing true includes inactive children, so overlays already hidden in the scene are
            // still found, and all of them start hidden here.
            foreach(var option in optionContainer.GetComponentsInChildren<UITexture>(true)) {
                _optionList.Add(option);
                option.gameObject.SetActive(false);
            }

            _emoList = new List<IEmotionView>();
            // Init renames each view's GameObject to its EmotionName.
            foreach(var emo in GetComponentsInChildren<IEmotionView>(true)) {
                _emoList.Add(emo);
                emo.Init();
            }

            // If _defaultEmotionName matches no view, every expression ends up hidden and
            // _currentEmo stays null.
            SetEmo(_defaultEmotionName);
        }

        public void SetEmo(string key) {
            // Defaults used when no expression is current yet: the keywords that Eye treats as
            // random blinking and Mouth treats as closed.
            string eyeState = "ランダム", mouseState = "閉じ";

            if(null != _currentEmo) {
                eyeState = _currentEmo.currentEye;
                mouseState = _currentEmo.currentMouse;
            }
            
            // There is no early exit, so if two views share a name both are activated and the
            // later one becomes current. A key that matches nothing hides every view but leaves
            // _currentEmo pointing at the previous, now hidden, view.
            foreach(var emotionView in _emoList) {
                if(key == emotionView.EmotionName) {
                    // Activation comes before Eye because EyeRandom only starts its blink
                    // coroutine when the object is active.
                    emotionView.gameObject.SetActive(true);
                    emotionView.Eye(eyeState);
                    emotionView.Mouse(mouseState);
                    _currentEmo = emotionView;
                }else{
                    emotionView.gameObject.SetActive(false);
                }
            }
        }

        public bool ContainsEmo(string key) {
            foreach(var emotionView in _emoList) {
                if(key == emotionView.EmotionName) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Every overlay with the given name is affected, and an unknown key does nothing.
        /// </summary>
        public void SetOption(string key, bool show) {
            foreach(var texture in _optionList) {
                if(key == texture.gameObject.name) {
                    texture.gameObject.SetActive(show);
                }
            }
        }

        public void ToggleOption(string key) {
            foreach(var texture in _optionList) {
                if(key == texture.gameObject.name) {
                    if(texture.gameObject.activeSelf){
                        texture.gameObject.SetActive(false);
                    }else{
                        texture.gameObject.SetActive(true);
                    }
                }
            }
        }


        public bool ContainsOption(string key) {
            foreach(var texture in _optionList) {
                if(key == texture.gameObject.name) {
                    return true;
                }
            }
            return false;
        }

        public IEmotionView emotion {
            get {
                return _currentEmo;
            }
        }

        /// <summary>
        /// The setter stores the tint and applies it to each expression through its EmotionView
        /// color, and to each overlay texture.
        /// </summary>
        public Color color {
            get {
                return _color;
            }
            set {
                _color = value;

                foreach(var emo in _emoList) {
                    ((EmotionView)emo).color = value;
                }
                foreach(var texture in _optionList) {
                    texture.color = value;
                }
            }
        }

        Transform IEmotionListView.transform {
            get {
                return transform;
            }
        }

        GameObject IEmotionListView.gameObject {
            get {
                return gameObject;
            }
        }

        #endregion
    }
}
