/*
 * Initialises the inherited button ring with current tickets out of the maximum on awake, then
 * refills it from the current ticket count on user data updates.
 */
using UnityEngine;
using Game.Manager;

namespace Game.Bacon.View.Home {
	public class StoryRingView : ButtonRingView {
		protected override void OnAwake() {
			var current = UserDataManager.instance.userModel.currentTicket;
			var max = UserDataManager.instance.userModel.maxTicket;
			InitRing(current, max);
		}

		protected override void OnUserdataUpdate() {
			var current = UserDataManager.instance.userModel.currentTicket;
			SetRingFill(current);
		}
	}
}
