/*
 * Keeps the diamond count and writes it to the label on each SetDiamond; a missing label skips the
 * text.
 */
using UnityEngine;

namespace Game.Bacon.View.Header {
	public class DiamondView : Engine.Platform.Unity.NGUI.InteractionView {

		private int _diamond;

		public UILabel label;

		protected override void Start () {
		}

		public void UpdateView(){
			if (label != null) {
				label.text = _diamond.ToString();
			}

		}

		public void SetDiamond(int diamond){
			_diamond = diamond;
			UpdateView();
		}
	}
}
