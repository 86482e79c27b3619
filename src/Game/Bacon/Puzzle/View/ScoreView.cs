/*
 * Keeps a running score and shows it in a label with digit grouping; SetScore replaces the total
 * and AddScore adds to it, and both redraw at once.
 */
using Engine.Platform.Unity;
using Engine.Platform.Unity.NGUI;
using Game.Bacon.Puzzle.Utility;
using Game.Bacon.Sound;
using Game.Bacon.Type;
using Game.Bacon.View;
using System;
using UnityEngine;
using DG.Tweening;

namespace Game.Bacon.Puzzle.View {

	public class ScoreView : InteractionView {
		
		public UILabel label;

        private int _score;

		/// <summary>
		/// The format "#,0" groups thousands and shows 0 for zero, e.g. 1234567 → "1,234,567" under
		/// a culture that uses commas.
		/// </summary>
		public void UpdateView() {
            SetText(_score.ToString("#,0"));
		}

        public void SetText(string text) {
            if(label != null) {
                label.text = text;
            }
        }

        public void SetScore(int score) {
            this._score = score;
            UpdateView();
        }

        public void AddScore(int score) {
            this._score += score;
            UpdateView();
        }

        /// <summary>
        /// Hides the label at zero scale and alpha and returns a sequence with no tweens whose
        /// completion runs callback; it returns null when no label is set.
        /// </summary>
        public Tween ScoreUpdateAnimation(Action callback = null) {
            if (label == null) { return null; }
            label.transform.localScale = Vector3.zero;
            label.alpha = 0.0f;

            Sequence sq = DOTween.Sequence();
            sq.OnComplete(delegate() {
                if(callback != null) { callback(); }
            });
            return sq;
            
        }
	}
}
