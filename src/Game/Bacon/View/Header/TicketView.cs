/*
 * Shows tickets as on/off sprites with the first _ticket lit. When no tickets are left and the
 * user model has a refill time, a label also shows the hour they refill. SetTicket stores the
 * count and redraws.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Game.Bacon.View.Header {
	public class TicketView : Engine.Platform.Unity.NGUI.InteractionView {

		private int _ticket;
		
		[SerializeField]	private UILabel _time;
		[SerializeField]	private List<UISprite> _sprites = new List<UISprite>();

		protected override void Start() {

        }

		public void UpdateView(){

			for( int i = 0; i < _sprites.Count; i++ ){

				var sprite = _sprites[i];
				if (sprite == null) {
					continue;
				}

				if (i < _ticket) {
					sprite.spriteName = "home_ticket_on";
				} else {
					sprite.spriteName = "home_ticket_off";
				}
			}

			if (_ticket == 0 && !string.IsNullOrEmpty(Manager.UserDataManager.instance.userModel.ticketUpdateTime)) {
				// Only the hour field of the "H:M:S" refill time is used, and a non-numeric value
				// makes int.Parse throw.
				var time =  int.Parse (Manager.UserDataManager.instance.userModel.ticketUpdateTime.Split (':') [0]);
				// The hour is printed on the 12-hour clock, e.g. "13:00:00" gives "PM1".
				_time.text = (time < 12 ? "AM" : "PM") + time % 12 + "時に全回復";
				_time.gameObject.SetActive (true);
			} else {
				_time.gameObject.SetActive (false);
			}

		}

		public void SetTicket(int ticket){
			_ticket = ticket;
			UpdateView();
		}
	}
}
