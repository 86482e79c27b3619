/*
 * Shows remaining time as text and as a clock hand whose z rotation sweeps from _startHandClockZ
 * to _endHandClockZ as progress goes from 1 to 0. Each SetExtend call moves that sweep on by
 * _extraHandClockZ, so the dial's angles depend on how many extensions have happened.
 */
using Engine.Platform.Unity;
using Engine.Platform.Unity.NGUI;
using Game.Bacon.Puzzle.Utility;
using Game.Bacon.Sound;
using Game.Bacon.Type;
using Game.Bacon.View;
using UnityEngine;
using DG.Tweening;

namespace Game.Bacon.Puzzle.View {
	public class TimeView : InteractionView {

	    public UILabel timeLabel;

        public UIWidget clockHand;

        private float _startHandClockZ = 60.0f;

        private float _endHandClockZ = -210.0f;

        private float _extraHandClockZ = -30.0f;

        private void SetText(string text) {
            if (timeLabel != null) {
                timeLabel.text = text;
            }
        }

        /// <summary>
        /// minutes is fixed at 0 and seconds is the truncated time, each padded with zeros to two
        /// digits, e.g. 7.9 → "00:07".
        /// </summary>
        public void SetTime(float time) {
            int minutes = 0;
            int seconds = (int)time;
            SetText(string.Format("{0}:{1}", minutes.ToString().PadLeft(2, '0'), seconds.ToString().PadLeft(2, '0')));
        }

        public void SetProgress(float progress) {
            // Linear map: with 60 and -210, progress 1 → 60, 0.5 → 60 - 270 × 0.5 = -75, and 0 →
            // -210.
            float zrotation = this._startHandClockZ - (this._startHandClockZ - this._endHandClockZ) * (1.0f - progress);
            SetHandRotation(zrotation);
        }

        /// <summary>
        /// The old end becomes the new start and the end moves by -30, then the hand is set to
        /// progress 0. On the first call the start becomes -210, the end -240, and the hand sits at
        /// -240.
        /// </summary>
        public void SetExtend() {
            this._startHandClockZ = this._endHandClockZ;
            this._endHandClockZ += this._extraHandClockZ;
            SetProgress(0.0f);
        }

        private void SetHandRotation(float rotation) {
            if (clockHand == null) { return; }
            // Only z is replaced; the x and y of the current local rotation are kept.
            Vector3 euler = clockHand.transform.localEulerAngles;
            euler.z = rotation;
            clockHand.transform.localEulerAngles = euler;
        }
    }
}
