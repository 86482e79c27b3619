/*
 * Shows an event banner and expiry time. The banner switches between two remote file names by
 * UserDataManager's gitai flag, reloading on enable, on SetTexture and whenever the listener
 * fires; Start subscribes and OnDestroy unsubscribes. SetExpire maps each date digit to an
 * event_number_N sprite.
 */
using UnityEngine;
using System;

namespace Game.Bacon.View
{
	public class EventHeaderView : MonoBehaviour
	{
		[SerializeField]
		UITexture tex;
		[SerializeField]
		UISprite mon1, mon2, day1, day2, hour1, hour2, min1, min2;
		[SerializeField]
		UILabel ampm;

		string bnr;
		string gitai_bnr;

		void Start(){
			Game.Manager.UserDataManager.instance.gitaiListener += OnGitai;
		}

		void OnEnable(){
			OnGitai (Game.Manager.UserDataManager.instance.gitai);
		}

		void OnDestroy(){
			Game.Manager.UserDataManager.instance.gitaiListener -= OnGitai;
		}

		/// <summary>
		/// A null or empty name for the current state leaves the texture unchanged.
		/// </summary>
		void OnGitai(bool gitai){
			if (gitai) {
				if (!String.IsNullOrEmpty (gitai_bnr)) {
					tex.AsyncRawLoad (Constants.rawAssetURL+gitai_bnr);
				}
			} else {
				if (!String.IsNullOrEmpty (bnr)) {
					tex.AsyncRawLoad (Constants.rawAssetURL+bnr);
				}
			}
		}

		public void SetTexture(string remote_raw_filename, string remote_raw_gitai_filename){
			bnr = remote_raw_filename;
			gitai_bnr = remote_raw_gitai_filename;
			OnGitai (Game.Manager.UserDataManager.instance.gitai);
		}

		public void SetExpire(string datetime_string){
			DateTime dt = DateTime.Parse (datetime_string);
			// Tens digits of month, day and hour are blank below 10, but minutes always show two
			// digits; 3 January 09:05 gives month "",1, day "",3, hour "",9 and minutes 0,5.
			if (10 <= dt.Month) {
				mon1.spriteName = "event_number_"+(dt.Month/10).ToString ();
			} else {
				mon1.spriteName = String.Empty;
			}
			mon2.spriteName = "event_number_"+(dt.Month%10).ToString ();
			if (10 <= dt.Day) {
				day1.spriteName = "event_number_"+(dt.Day/10).ToString ();
			} else {
				day1.spriteName = String.Empty;
			}
			day2.spriteName = "event_number_"+(dt.Day%10).ToString ();
			if (10 <= dt.Hour) {
				hour1.spriteName = "event_number_"+(dt.Hour/10).ToString ();
			} else {
				hour1.spriteName = String.Empty;
			}
			hour2.spriteName = "event_number_"+(dt.Hour%10).ToString ();

			min1.spriteName = "event_number_"+(dt.Minute/10).ToString ();
			min2.spriteName = "event_number_"+(dt.Minute%10).ToString ();

			// The hour stays 24-hour, so 14:30 shows 1,4 with PM.
			if (dt.Hour < 12) {
				ampm.text = "AM";
			} else {
				ampm.text = "PM";
			}
		}
	}
}
