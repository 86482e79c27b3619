/*
 * One entry in the backlog scroll list. SetLine strips inline control codes from a message, fills
 * the name and message labels, and returns the height the row needs. It also forwards press and
 * drag input to the enclosing UIScrollView, so the list still scrolls when a row is grabbed. When
 * a voice key is given, tapping the row flashes its background and replays that voice, except
 * while a drag is in progress.
 */
using UnityEngine;
using DG.Tweening;
using Engine.Common;
using Engine.Sound;
using UI = Engine.Platform.Unity.NGUI;

namespace Game.Bacon.Novel.Drama {
    public class LogItemView : UI.InteractionView {
        public UILabel label;
        public UILabel message;
        public UISprite voiceIcon;
        public UI.InteractionView bg;
        public UIScrollView scroll;

        private float _currentOffset;
        private bool _dragging;

        protected override void Awake() {
            base.Awake();
        }

        public float SetLine(string label, string message, string voice) {
            // The lines are counted before the control codes are removed; a message with two line
            // breaks gives lineNum 2.
            int lineNum = message.Split('\n').Length - 1;
            
            // Longer codes are removed before their prefixes, because stripping $m first would
            // turn $mc into a stray c.
            message = message.Replace("$c", string.Empty);
            message = message.Replace("$mc", string.Empty);
            message = message.Replace("$mm", string.Empty);
            message = message.Replace("$mo", string.Empty);
            message = message.Replace("$m", string.Empty);
            message = message.Replace("$ec", string.Empty);
            message = message.Replace("$em", string.Empty);
            message = message.Replace("$eo", string.Empty);
            message = message.Replace("$e", string.Empty);

            this.label.text = label;
            this.message.text = message;

            pressedAction += (obj) => {
                scroll.Press(true);
            };

            releasedAction += (obj) => {
                scroll.Press(false);
            };

            beginDragAction += (obj) => {
                _dragging = true;
            };

            dragAction += (obj) => {
                scroll.Drag();
            };

            endDragAction += (obj) => {
                _dragging = false;
            };

            // Example: font size 24 and spacing 4 with lineNum 2 gives (24+4)*2+100 = 156, while a
            // single-line message gets the base 100.
            float backgroundHeight = (this.label.fontSize + this.message.spacingY) * lineNum + 100;

            // With no name, the message moves up into the label's space and the row shrinks by the
            // same 30.
            if(string.Empty == label) {
                this.message.transform.localPosition += Vector3.up * 30;
                backgroundHeight -= 30;
            }

            // 音声がついてれば、ログに乗せる
            if(string.Empty != voice) {
                tappedAction += PlayVoice(bg, voice);
                // Rows with a voice keep the background at 0.01 alpha, the level the tap flash
                // fades back to.
                bg.widget.alpha = .01f;
            } else {
                voiceIcon.gameObject.SetActive(false);
                bg.widget.alpha = 0f;
            }

            return backgroundHeight;
        }

        System.Action<Object> PlayVoice(UI.InteractionView view, string voice) {
            return (obj) => {
                // _dragging is set by the begin-drag and end-drag handlers added in SetLine, so a
                // tap during a scroll does not replay the voice.
                if(false == _dragging) {
                    // Fades the background from 0.5 back to 0.01 over 2 seconds; SetUpdate(true)
                    // runs the tween on unscaled time, so it still plays when the time scale is 0.
                    DOTween.To((float pNewValue) => {
                        view.alpha = pNewValue;
                    }, .5f, .01f, 2f).SetUpdate(true);
                    Singleton<AudioManagerHolder>.instance.audioManager.PlayVoice(voice, 1f, 0.95f);
                }
            };
       }
    }
}
