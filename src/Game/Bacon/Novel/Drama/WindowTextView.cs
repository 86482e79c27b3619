/*
 * One dialogue window that types out a line with a TypewriterEffect and waits for the player. Show
 * stores the line and runs StartTransition the first time, or RefreshTransition afterwards, which
 * fades the old text first. StartMessage then restarts the typing and makes a tap finish it. When
 * typing ends, ShowTap shows _roll and the next tap runs OnNext, which calls onProcess; for a
 * terminal line it instead fades the text, calls onProcess and onFinish, and destroys the window.
 * With auto on, AutoFinishAction schedules a Tap after the stored delay once typing has finished.
 */
using System;
using DG.Tweening;
using Engine.Platform.Unity;
using Engine.Sound;
using UI = Engine.Platform.Unity.NGUI;
using Mgr = Game.Manager;

namespace Game.Bacon.Novel.Drama {
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    
    public class WindowTextView : UI.InteractionView {

        /// <summary>
        /// Seconds for each fade between lines and for the closing fade.
        /// </summary>
        [SerializeField]
        private float _messageSwapDuration = 0.25f;

		[SerializeField]
        private UILabel _label;

		[SerializeField]
        private UILabel _message;

		[SerializeField]
        private TypewriterEffect _typing;

		[SerializeField]
        private GameObject _roll;

		public GameObject _vcIcon;
        private Sequence _sequence;
        private bool _show;
        private bool _auto;
        private bool _typingFinished;
        private string _labelString;
        private string _messageString;

        public string key;

        /// <summary>
        /// Seconds AutoFinishAction waits before tapping, read from PlayerPrefs in Awake.
        /// </summary>
        private float _autoScrollDelay;
        public string targetInstanceName;

        private bool _isTerminal;

        public Action onProcess;
        public event Action onFinish;

        /// <summary>
        /// Stored as one instance so the same delegate that is added to onFinished is the one later
        /// removed.
        /// </summary>
        private EventDelegate autoFinishAction;

        private Color col;

        public bool auto {
            get {
                return _auto;
            }

            set {
                _auto = value;
                
                // If typing has already ended, the wait starts at once; otherwise it starts from
                // the typewriter's finish callback.
                if(_auto) {
                    if(_typingFinished) {
                        AutoFinishAction();
                    } else {
                        _typing.onFinished.Add(autoFinishAction);
                    }
                } else {
                    // Turning auto off cancels both the pending finish callback and any scheduled
                    // tap.
                    _typing.onFinished.Remove(autoFinishAction);
                    KillAutoFinish();
                }
            }
        }

		protected override void Awake() {
            autoFinishAction = new EventDelegate(AutoFinishAction);
            _autoScrollDelay = PlayerPrefs.GetFloat("autoDelay", Constants.textAutoDefault / Constants.textAutoMax);
            col = Color.white;
            
            base.Awake();
            // Typing stays disabled until StartMessage enables it for the first line.
            _typing.enabled = false;
            _vcIcon.SetActive(false);
		}

        private void OnDestroy() {
            KillAutoFinish();
            _typing.onFinished.Clear();
        }

        public void SetMessageColor(Color color) {
            col = color;
            _message.color = color;
        }

        public void AddInterruptEvent(Action<string, string> oninterrupt) {
            // Each call adds another handler; every handler receives this window's
            // targetInstanceName with the command string from the typewriter.
            _typing.externalTrigger += OnInterrupt(oninterrupt);
        }

        private Action<string> OnInterrupt(Action<string, string> oninterrupt) {
            return (string command) => {
                oninterrupt(targetInstanceName, command);
            };
        }

		public void Show(string label, string message, bool voice, bool is_terminal) {
            gameObject.SetActive(true);
			
            _vcIcon.SetActive(voice);
            _labelString = label;
            _messageString = message;
            _isTerminal = is_terminal;
            _typingFinished = false;

            gameObject.name = "セリフ：" + label;

            // Characters per second come from PlayerPrefs, defaulting to twice textCpsMin, and
            // each character fades in over the time of six characters: 30 cps gives 0.2 seconds.
            _typing.charsPerSecond = PlayerPrefs.GetInt("displayCPS", (int)(Constants.textCpsMin * 2));
            _typing.fadeInTime = 6.0f / (float)_typing.charsPerSecond;

            // StartTransition sets _show, so only the first line of a window skips the fade-out of
            // old text.
            if(!_show) {
                StartCoroutine(StartTransition());
            } else {
                StartCoroutine(RefreshTransition());
            }
		}

        public void Finish() {
            // Advances without waiting for a tap: any typing still running is completed, and the
            // tap-to-skip handler is dropped before OnNext runs.
            if(_typing.isActive) {
                _typing.Finish();
            }
            tappedAction -= OnSkip;
            OnNext(null);
        }

        IEnumerator StartTransition() {
            _show = true;
            _roll.SetActive(false);
            _message.text = _messageString;
            StartMessage();

            // These delegates are added only on the first line, but they stay on the typewriter,
            // so they also fire at the end of every later line.
            _typing.onFinished.Add(new EventDelegate(ShowTap));
            _typing.onFinished.Add(new EventDelegate(() => {
                _typingFinished = true;
            }));
            yield return null;
        }

        IEnumerator RefreshTransition() {
            // The message fades to transparent white only when there is old text, and the label
            // fades only when the speaker changes.
            if(0 < _message.text.Length) {
                DOTween.To((float pNewValue) => {
                    _message.color = Color.Lerp(_message.color, new Color(1f, 1f, 1f, 0f), pNewValue);
                }, 0f, 1f, _messageSwapDuration);
            }
            if(_label.text != _labelString) {
                DOTween.To((float pNewValue) => {
                    _label.color = Color.Lerp(_label.color, new Color(1f, 1f, 1f, 0f), pNewValue);
                }, 0f, 1f, _messageSwapDuration);
            }

            yield return new WaitForSeconds(_messageSwapDuration);

            // The message colour is restored from col, the colour last set through
            // SetMessageColor.
            _message.color = col;
            _message.text = _messageString;
            StartMessage();
        }

        private void StartMessage() {
            // The label fades back in only when the speaker changes to a non-empty name.
            if(_label.text != _labelString && 0 < _labelString.Length) {
                DOTween.To((float pNewValue) => {
                    _label.color = Color.Lerp(_label.color, Color.white, pNewValue);
                }, 0f, 1f, _messageSwapDuration);
            }
            _label.text = _labelString;

            _typing.enabled = true;
            // ResetToBeginning replays the typewriter from the first character of the newly set
            // text.
            _typing.ResetToBeginning();

            // Until typing ends, a tap completes the text instead of advancing; ShowTap swaps this
            // handler for OnNext.
            tappedAction += OnSkip;
        }

        void OnSkip(UnityEngine.Object obj) {
            _typing.Finish();
        }

        void ShowTap() {
            tappedAction -= OnSkip;
            _roll.SetActive(true);
            tappedAction += OnNext;
        }

        public void Tap() {
            OnNext(null);
        }

        /// <summary>
        /// Removes itself first so a second tap cannot advance twice. Any scheduled auto tap is
        /// cancelled too, since this call may come from a manual tap.
        /// </summary>
        void OnNext(UnityEngine.Object obj) {
            tappedAction -= OnNext;
            _roll.SetActive(false);
            _typing.onFinished.Remove(autoFinishAction);
            KillAutoFinish();

            // A terminal line closes the window; otherwise the window stays for the next Show and
            // only the voice icon is hidden.
            if(_isTerminal) {
                StartCoroutine(FinishTransition());
            } else {
                _vcIcon.SetActive(false);
                onProcess();
            }
        }

        IEnumerator FinishTransition() {
            DOTween.To((float pNewValue) => {
                _message.color = Color.Lerp(_message.color, new Color(1f, 1f, 1f, 0f), pNewValue);
            }, 0f, 1f, _messageSwapDuration);
            DOTween.To((float pNewValue) => {
                _label.color = Color.Lerp(_label.color, new Color(1f, 1f, 1f, 0f), pNewValue);
            }, 0f, 1f, _messageSwapDuration);
            
            yield return new WaitForSeconds(_messageSwapDuration);

            // onProcess runs before onFinish, whose handler from MessageWindowController removes
            // this window's key, and the object is destroyed last.
            onProcess();
            onFinish();
            Destroy(gameObject);
        }

        void KillAutoFinish() {
            if(null != _sequence) {
                _sequence.Kill();
                _sequence = null;
            }
        }

        void AutoFinishAction() {
            // Waits _autoScrollDelay seconds, then taps only if auto is still on at that moment.
            _sequence = DOTween.Sequence();
            _sequence.SetDelay(_autoScrollDelay);
            _sequence.AppendCallback(() => {
                if(_auto) {
                    Tap();
                }
            });
        }
    }
}
