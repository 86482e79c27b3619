/*
 * Drives the puzzle play screen's widgets: callers push time, score, drink gauge, fever and pause
 * state through null-guarded setters that forward to child views. Awake and Start disable pause
 * and hide the frame, speech bubble, drink, score and time widgets, so StartAnimation can fade
 * them in and then wait on messageSprite's start coroutine. A looping countdown pulse is kept in
 * _countDownTween so CountDownStop can end it. Debug setters write state, combo, drink and effect
 * labels, and pop in messages that can dismiss themselves.
 */
using Engine.Platform.Unity;
using Engine.Platform.Unity.NGUI;
using Engine.Platform.Unity.Asset;
using Game.Bacon.Puzzle.Effect;
using Game.Bacon.Puzzle.Model;
using Game.Bacon.Puzzle.Utility;
using Game.Bacon.Sound;
using Game.Bacon.Type;
using Game.Bacon.View;
using Game.Bacon.View.Work;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;

namespace Game.Bacon.Puzzle.View {
	/// <summary>
	/// Play-screen view. Every widget reference may be left unassigned, so each setter checks for
	/// null before forwarding (the debug label setters do it through UILabelExtension.SetText).
	/// </summary>
	public class MainView : InteractionView {

		public UISprite frameSprite;
		
		public UISprite countDownSprite;

		public UISprite fukidashiSprite;

		public UITexture backgroundTexture;
		
		public UIWidget drinkView;
		
		public ScoreView scoreView;

		public TimeView timeView;

        public ExpGaugeView drinkGaugeView;
		
		public FeverEffect feverEffect;

        public MessageSprite messageSprite;

        [Header("Pause Button")]
		
		public UIButton pauseButton;
		
		public UIWidget pauseWidget;

        [Header("Debug")]

		public UILabel stateLabel;

		public UILabel comboLabel;

		public UILabel comboTimeLabel;

		public UILabel feverLabel;

		public UILabel drinkLabel;

        public UILabel effectLabel;

        public UILabel messageLabel;

        public UILabel stateMessageLabel;

        /// <summary>
        /// Handle to the looping countdown sequence built in CountDownStart; CountDownStop kills
        /// it, and it stays null until the first start.
        /// </summary>
        private Tween _countDownTween;

		protected override void Awake() {
			base.Awake();
			// Pause input is off from creation, and callers turn it on with SetPauseEnabled(true).
			SetPauseEnabled(false);

		}

		protected override void Start() {
			SetPauseEnabled(false);
			// Frame, speech bubble, drink, score and time start fully transparent so
			// StartAnimation can fade them in.
			if(frameSprite != null) { frameSprite.alpha = 0.0f; }
			if(fukidashiSprite != null) { fukidashiSprite.alpha = 0.0f; }
			if (drinkView != null) { drinkView.alpha = 0.0f; }
			if (scoreView != null) { scoreView.alpha = 0.0f; }
			if (timeView != null) { timeView.alpha = 0.0f; }

		}

		/// <summary>
		/// Prepares the fever effect before play, and is skipped when no effect is assigned.
		/// </summary>
		public void Init() {
			if (feverEffect != null) { feverEffect.Init(); }
		}

		public void UpdateView() {
		}

		public void SetTime(float time) {
			if(timeView != null) {
				timeView.SetTime(time);
			}
		}
		
		/// <summary>
		/// TimeView.SetProgress maps progress 1 to the hand's start angle and 0 to its end angle.
		/// </summary>
		public void SetTimeProgress(float progress) {
			if(timeView != null) {
				timeView.SetProgress(progress);
			}
		}

		/// <summary>
		/// Moves the clock dial on by one extra segment; see TimeView.SetExtend.
		/// </summary>
		public void SetExtendTime() {
			if(timeView != null) {
				timeView.SetExtend();
			}
		}

        public void SetScore(int score) {
            if(scoreView != null) {
                scoreView.SetScore(score);
            }
        }

        /// <summary>
        /// Adds to the score view's running total rather than replacing it, which is what SetScore
        /// does.
        /// </summary>
        public void AddScore(int score) {
            if (scoreView != null) {
                scoreView.AddScore(score);
            }
        }

		/// <summary>
		/// Forwards progress and the animate flag to the gauge's SetValue.
		/// </summary>
		public void SetDrinkProgress(float progress, bool animate) {
			if (drinkGaugeView != null) {
				drinkGaugeView.SetValue(progress, animate);
			}
		}
		
		/// <summary>
		/// When disabled, the button takes no input and its widget is dimmed to half alpha; when
		/// enabled, full alpha is restored.
		/// </summary>
		public void SetPauseEnabled(bool flag) {
			if(pauseButton != null) { pauseButton.enabled = flag; }
			if(pauseWidget != null) { pauseWidget.alpha = (flag) ? 1.0f : 0.5f; }
		}

        public void SetBackground(string filename) {

            // Loads the named image into backgroundTexture through the asset pool; the callback
            // then scales the loaded texture to five times its size.
            AssetPoolHelper.SetImage(backgroundTexture, filename, delegate (UITexture obj) {
                obj.transform.localScale = Vector3.one * 5;
            });
        }

		/// <summary>
		/// Pulses the countdown sprite: alpha rises 0→1 over 0.5 s and falls back over 0.5 s, and
		/// this 1 s cycle repeats without end (SetLoops(-1)) until CountDownStop kills it. With no
		/// sprite assigned it returns early and builds no tween.
		/// </summary>
		public void CountDownStart() {
			if (countDownSprite == null) { return; }
			countDownSprite.alpha = 0;
			Tween showTween = DOTween.To(()=>countDownSprite.alpha, a=>countDownSprite.alpha=a, 1.0f, 0.5f).SetEase(Ease.Linear);
			Tween hideTween = DOTween.To(()=>countDownSprite.alpha, a=>countDownSprite.alpha=a, 0.0f, 0.5f).SetEase(Ease.Linear);
			Sequence seq = DOTween.Sequence();
			seq.Append(showTween);
			seq.Append(hideTween);
			seq.OnComplete(delegate() {
				DOTween.To(()=>countDownSprite.alpha, a=>countDownSprite.alpha=a, 0.0f, 0.5f).SetEase(Ease.Linear);
				_countDownTween.Kill();
			});
			seq.SetLoops(-1);
			_countDownTween = seq ;
		}
		
		public void CountDownStop() {
			// There is nothing to stop if CountDownStart never ran or returned early.
			if(_countDownTween == null || countDownSprite == null) { return; }
			_countDownTween.Kill();
			// After the pulse is killed, the sprite fades from its current alpha down to 0 over
			// 0.5 s instead of snapping off.
			DOTween.To(()=>countDownSprite.alpha, a=>countDownSprite.alpha=a, 0.0f, 0.5f).SetEase(Ease.Linear);
		}

		/// <summary>
		/// true plays the fever effect with the frame sprite's draw call, and false stops it.
		/// </summary>
		public void SetFever(bool flag) {
			if (feverEffect == null) { return; }
			if (flag) {
                feverEffect.Play(frameSprite.drawCall);
			}
			else {
				feverEffect.Stop();
			}
		}
		
		/// <summary>
		/// Starts the 0.3 s show animations for the five widgets hidden in Start without waiting on
		/// them, then yields until messageSprite's start animation finishes, so a caller's yield
		/// covers the message sequence.
		/// </summary>
		public IEnumerator StartAnimation() {
			InteractionViewAnimation.ShowAnimation(drinkView, 0.3f);
			InteractionViewAnimation.ShowAnimation(scoreView, 0.3f);
			InteractionViewAnimation.ShowAnimation(timeView, 0.3f);
			InteractionViewAnimation.ShowAnimation(frameSprite, 0.3f);
			InteractionViewAnimation.ShowAnimation(fukidashiSprite, 0.3f);
            if (messageSprite != null) {
                yield return StartCoroutine(messageSprite.StartAnimation());
            }
		}

        /// <summary>
        /// Yields for as long as messageSprite's time-up animation runs, and ends at once if there
        /// is no message sprite.
        /// </summary>
        public IEnumerator TimeUpAnimation() {
            if(messageSprite == null) { yield break; }
            yield return StartCoroutine(messageSprite.TimeUpAnimation());
        }

        /// <summary>
        /// Uses the same pattern as TimeUpAnimation, for the last-bonus label.
        /// </summary>
        public IEnumerator LastBonusAnimation() {
            if(messageSprite == null) { yield break; }
            yield return StartCoroutine(messageSprite.LastBonusAnimation());
        }

        #region debug

        public void SetStateLabel(PuzzleTimer.Event state) {
            this.stateLabel.SetText(state.ToString());
        }

        public void SetCombo(int combo) {
            this.comboLabel.SetText("Combo " + combo);
        }

		/// <summary>
		/// The format "0.##" keeps at most two decimals, e.g. 1.256 → "1.26" and 2.0 → "2".
		/// </summary>
		public void SetComboTime(float time) {
            this.comboTimeLabel.SetText(time.ToString("0.##"));
		}

        public void SetDrinkLabel(float energy, float energyMax) {
            this.drinkLabel.SetText("Drink " + energy + "/ " + energyMax);
        }

        /// <summary>
        /// Null or empty input leaves the previous effect text on screen.
        /// </summary>
        public void SetEffect(string effect) {
            if (string.IsNullOrEmpty(effect)) { return; }
            this.effectLabel.SetText(effect);
        }

        /// <summary>
        /// These overloads send text to messageLabel (white by default) or stateMessageLabel
        /// (yellow), both through SetMessageEnumerator.
        /// </summary>
        public void SetMessage(string message, Color color, bool autoDismiss = true) {
            StartCoroutine(SetMessageEnumerator(this.messageLabel, message, color, autoDismiss));
        }

        public void SetMessage(string message, bool autoDismiss = true) {
            StartCoroutine(SetMessageEnumerator(this.messageLabel, message, Color.white, autoDismiss));
        }

        public void SetStateMessage(string message, bool autoDismiss = true) {
            StartCoroutine(SetMessageEnumerator(this.stateMessageLabel, message, Color.yellow, autoDismiss));
        }

        /// <summary>
        /// The coroutine applies the message on its first step and then ends, so the work is done
        /// inside the StartCoroutine call.
        /// </summary>
        public IEnumerator SetMessageEnumerator(UILabel label, string message, Color color, bool autoDismiss = true) {
            SetMessage(label, message, color, autoDismiss);
            yield break;
        }

        /// <summary>
        /// Pops the label in: text and colour are set, then scale 0→1 with OutBack overshoot runs
        /// together with alpha 0→1, both over 0.3 s. With autoDismiss the label is dismissed when
        /// the pop-in ends; otherwise it stays until DismissMessage is called.
        /// </summary>
        public void SetMessage(UILabel label, string message, Color color, bool autoDismiss = true) {
            if (label == null) { return; }
            label.text = message;
            label.color = color;
            // Scale and alpha are zeroed before the tweens are built, so the pop-in always starts
            // from hidden.
            label.transform.localScale = Vector3.zero;
            label.alpha = 0;
            Tween scaleTween = label.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
            Tween fadeTween = DOTween.To(() => label.alpha, x => label.alpha = x, 1.0f, 0.3f).SetEase(Ease.OutSine);
            Sequence seq = DOTween.Sequence();
            seq.Append(scaleTween);
            seq.Join(fadeTween);
            seq.OnComplete(delegate() {
                if (autoDismiss) {
                    DismissMessage(label);
                }
            });
        }

        /// <summary>
        /// Blows the label out: it scales toward five times its size, with a 0.5 s delay set on
        /// that tween, alongside a 0.2 s fade to zero alpha. The scale stays at 5x until the next
        /// SetMessage resets it to zero.
        /// </summary>
        public void DismissMessage(UILabel label) {
            if (label == null) { return; }
            Tween scaleTween = label.transform.DOScale(Vector3.one * 5, 0.5f).SetDelay(0.5f).SetEase(Ease.OutBack);
            Tween fadeTween = DOTween.To(() => label.alpha, x => label.alpha = x, 0.0f, 0.2f).SetEase(Ease.OutSine);
            Sequence seq = DOTween.Sequence();
            seq.Append(scaleTween);
            seq.Join(fadeTween);
        }

        #endregion

    }
}
