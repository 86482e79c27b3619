/*
 * Shows stamina as a row of on/off sprites, plus a countdown to the next point while the user
 * model is below maximum stamina. The countdown is refreshed every frame from the model, but the
 * sprites change only when SetStamina is called.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Game.Bacon.View.Header {
	public class StaminaView : Engine.Platform.Unity.NGUI.InteractionView {

		private int _stamina;
             
		[SerializeField]	private UILabel _time;
		[SerializeField]	private List<UISprite> _sprites = new List<UISprite>();
             
        /* --- Unity Behaviour --- */

		protected override void Start() {
        }

		private void Update(){

			if (Manager.UserDataManager.instance.userModel != null && Manager.UserDataManager.instance.userModel.currentStamina < Manager.UserDataManager.instance.userModel.maxStamina) {
				_time.gameObject.SetActive( true );
				// The seconds are split into minutes and seconds, e.g. 125 gives "02:05".
				_time.text = (Manager.UserDataManager.instance.userModel.timeTillStaminaUpdate / 60).ToString("00") + ":" + (Manager.UserDataManager.instance.userModel.timeTillStaminaUpdate % 60).ToString("00");
			} else {
				_time.gameObject.SetActive( false );

			}

		}

		public void UpdateView(){

			for( int i = 0; i < _sprites.Count; i++ ){

				var sprite = _sprites[i];
				if (sprite == null) {
					continue;
				}

				// With stamina 3, sprites 0 to 2 turn on and the rest turn off; null slots are
				// skipped.
				if (i < _stamina) {
					sprite.spriteName = "home_stamina_on";
				} else {
					sprite.spriteName = "home_stamina_off";
				}
			}
		}

		public void SetStamina(int stamina){
			_stamina = stamina;
			UpdateView();
		}
	}
}
