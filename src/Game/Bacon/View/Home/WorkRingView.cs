/*
 * Initialises the inherited button ring with current stamina out of maximum stamina on awake; user
 * data updates refill only the current value, leaving the maximum unchanged.
 */
using UnityEngine;
using Game.Manager;

namespace Game.Bacon.View.Home {
	public class WorkRingView : ButtonRingView {
		protected override void OnAwake() {
			var current = UserDataManager.instance.userModel.currentStamina;
			var max = UserDataManager.instance.userModel.maxStamina;
			InitRing(current, max);
		}

		protected override void OnUserdataUpdate() {
			var heart = UserDataManager.instance.userModel.currentStamina;
			SetRingFill(heart);
		}
	}
}
