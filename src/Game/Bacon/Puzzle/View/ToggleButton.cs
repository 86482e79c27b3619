/*
 * A tappable toggle that flips an on/off flag, colours its label with color when on and white when
 * off, and then runs selectedDelegate.
 */
using Engine.Platform.Unity;
using Engine.Platform.Unity.NGUI;
using Game.Bacon.Puzzle.Model;
using Game.Bacon.Puzzle.View;
using Game.Bacon.View;
using UnityEngine;

namespace Game.Bacon.Puzzle.View {
	public class ToggleButton : InteractionView {

		public UISprite sprite;

		public UILabel label;

        private bool _isOn = false;

		public EventDelegate selectedDelegate;

		public Color color = Color.yellow;

        public bool isOn {
            get { return _isOn; }
        }

		private void SetSelect(bool flag) {
			if(label == null) { return; }
			if(flag) {
				label.color = color;
			}
			else {
				label.color = Color.white;
			}
		}

		/// <summary>
		/// Starts drawn as off, matching _isOn's initial false.
		/// </summary>
		protected override void Start() {
			SetSelect(false);
		}

		public override void OnTapped() {
            _isOn = !_isOn;
            SetSelect(_isOn);
            // The delegate runs after the flag flips, so it reads the new isOn.
            if(selectedDelegate != null) { selectedDelegate.Execute(); }
		}
	}
}
