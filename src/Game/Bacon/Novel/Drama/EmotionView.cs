/*
 * Drives one facial expression built from swappable eye and mouth textures on UITextures. Eye and
 * Mouth take a state keyword (Japanese or English forms for closed, open or random) and record it
 * so a parent list can carry it to another expression. The Open, Middle and Close methods show
 * frames 0, 1 and 2 of the part's texture list. Each part has at most one coroutine: every Open,
 * Middle and Close call stops it first, while the random states start a blink loop for the eyes or
 * a random-frame loop for the mouth. Set ignores frame indices the list lacks and resizes the
 * widget to the frame.
 */
using UnityEngine;
using UI = Engine.Platform.Unity.NGUI;

namespace Game.Bacon.Novel.Drama {
    using System.Collections;
    using System.Collections.Generic;
    
    public class EmotionView : MonoBehaviour, IEmotionView {
        #region IEmotion implementation

        /// <summary>
        /// The key that SetEmo and ContainsEmo match on; Init also copies it to the GameObject
        /// name.
        /// </summary>
        [SerializeField]
        private string _emotionName;

        /// <summary>
        /// Seconds each frame of a blink is held, passed to EyeAnimation.
        /// </summary>
        [SerializeField]
        private float eyeSpeed;

        /// <summary>
        /// Seconds between random mouth frames in MouseAnimation.
        /// </summary>
        [SerializeField]
        private float mouseSpeed;

        [SerializeField]
        private UITexture _brow;

        public List<Texture> eyeSrc;
        public List<Texture> mouseSrc;
        public UITexture eyeTex;
        public UITexture mouseTex;

        Coroutine _eyeRoutine;
        Coroutine _mouseRoutine;

        /// <summary>
        /// Initial recorded states, reported through currentEye and currentMouse before Eye or
        /// Mouth is first called.
        /// </summary>
        private string _eyeState = "ランダム";
        private string _mouseState = "閉じ";
        /// <summary>
        /// Mid grey at full alpha, the same default that Entity uses for animColor.
        /// </summary>
        private Color _color = new Color(0.5f, 0.5f, 0.5f, 1f);

        public string type {
            get {
                return gameObject.name;
            }
        }

        /// <summary>
        /// Both Awake and EmotionListView.Awake call Init; running it twice writes the same name
        /// again.
        /// </summary>
        private void Awake() {
            Init();
        }
        
        public void Init() {
            gameObject.name = EmotionName;
        }

        public string EmotionName {
            get {
                return _emotionName;
            }
        }

        /// <summary>
        /// Keeps the brow, eyes and mouth in one tint.
        /// </summary>
        public Color color {
            get {
                return _color;
            }
            set {
                _color = value;
                _brow.color = value;
                eyeTex.color = value;
                mouseTex.color = value;
            }
        }

        public string currentEye {
            get {
                return _eyeState;
            }
        }

        public string currentMouse {
            get {
                return _mouseState;
            }
        }
        
        /// <summary>
        /// Stopping the running blink first keeps it from overwriting the frame set here.
        /// </summary>
        public void EyeOpen() {
            if(null != _eyeRoutine) {
                StopCoroutine(_eyeRoutine);
                _eyeRoutine = null;
            }
            Set(eyeTex, eyeSrc, 0);
        }

        public void EyeMiddle() {
            if(null != _eyeRoutine) {
                StopCoroutine(_eyeRoutine);
                _eyeRoutine = null;
            }
            Set(eyeTex, eyeSrc, 1);
        }
        
        public void EyeClose() {
            if(null != _eyeRoutine) {
                StopCoroutine(_eyeRoutine);
                _eyeRoutine = null;
            }
            Set(eyeTex, eyeSrc, 2);
        }
        
        /// <summary>
        /// Starts from the open frame, and EyeOpen has already stopped any earlier loop, so only
        /// one blink runs. Unity cannot start a coroutine on an inactive object, so an inactive
        /// view is left open with no blinking.
        /// </summary>
        public void EyeRandom() {
            EyeOpen();
            if(gameObject.activeSelf) {
                _eyeRoutine = StartCoroutine(EyeAnimation(eyeSpeed));
            }
        }

        /// <summary>
        /// The keyword is stored before matching, so currentEye reports even an unrecognised value,
        /// which is shown as closed.
        /// </summary>
        public void Eye(string eye) {
            _eyeState = eye;
            switch(eye) {
                case "閉":
                case "閉じ":
                case "close":
                    EyeClose();
                break;

                case "開":
                case "開き":
                case "open":
                    EyeOpen();
                break;

                case "ランダム":
                case "rand":
                case "random":
                    EyeRandom();
                break;

                default:
                    EyeClose();
                break;
            }
        }
        
        public void MouseOpen() {
            if(null != _mouseRoutine) {
                StopCoroutine(_mouseRoutine);
                _mouseRoutine = null;
            }
            Set(mouseTex, mouseSrc, 0);
        }

        public void MouseMiddle() {
            if(null != _mouseRoutine) {
                StopCoroutine(_mouseRoutine);
                _mouseRoutine = null;
            }
            Set(mouseTex, mouseSrc, 1);
        }
        
        public void MouseClose() {
            if(null != _mouseRoutine) {
                StopCoroutine(_mouseRoutine);
                _mouseRoutine = null;
            }
            Set(mouseTex, mouseSrc, 2);
        }
        
        /// <summary>
        /// MouseClose stops any earlier loop and resets the frame before the random loop starts.
        /// </summary>
        public void MouseRandom() {
            MouseClose();
            _mouseRoutine = StartCoroutine(MouseAnimation(mouseSpeed));
        }
        
        /// <summary>
        /// Same mapping as Eye: unknown keywords are stored but close the mouth.
        /// </summary>
        public void Mouse(string mouse) {
            _mouseState = mouse;
            switch(mouse) {
                case "閉":
                case "閉じ":
                case "close":
                    MouseClose();
                break;

                case "開":
                case "開き":
                case "open":
                    MouseOpen();
                break;

                case "ランダム":
                case "rand":
                case "random":
                    MouseRandom();
                break;

                default:
                    MouseClose();
                break;
            }
        }
        
        /// <summary>
        /// Runs one blink cycle forever: a wait of 3 to 4 seconds, then middle, closed, middle and
        /// open, each held for speed seconds. With speed 0.05, one cycle lasts about 3.2 to 4.2
        /// seconds.
        /// </summary>
        IEnumerator EyeAnimation(float speed) {
            while(true) {
                yield return new WaitForSeconds(3f + Random.Range(0, 1f));
                Set(eyeTex, eyeSrc, 1);
                yield return new WaitForSeconds(speed);
                Set(eyeTex, eyeSrc, 2);
                yield return new WaitForSeconds(speed);
                Set(eyeTex, eyeSrc, 1);
                yield return new WaitForSeconds(speed);
                Set(eyeTex, eyeSrc, 0);
                yield return new WaitForSeconds(speed);
            }
        }

        IEnumerator MouseAnimation(float speed) {
            while(true) {
                // Random.Range with int arguments excludes the maximum, so the index falls in
                // 0..Count-1. An empty list yields 0, which Set then skips.
                Set(mouseTex, mouseSrc, Random.Range(0, mouseSrc.Count));
                yield return new WaitForSeconds(speed);
            }
        }

        /// <summary>
        /// The exclude parameter is used as the index of the frame to show.
        /// </summary>
        void Set(UITexture target, List<Texture> src, int exclude) {
            // A list with fewer frames skips the higher indices: with two eye textures, EyeClose
            // (index 2) leaves the current frame showing.
            if(src.Count <= exclude) {
                return;
            }
            
            target.mainTexture = src[exclude];
            // The widget takes the texture's pixel size, so frames of different sizes are not
            // stretched.
            target.width = src[exclude].width;
            target.height = src[exclude].height;

            // MarkAsChanged makes NGUI rebuild the widget with the new texture and size.
            target.MarkAsChanged();
        }

        GameObject IEmotionView.gameObject {
            get {
                return gameObject;
            }
        }

        #endregion
    }
}
