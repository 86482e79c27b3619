/*
 * Event-specific home data. After JSON is built, Init stamps this event's type and id onto
 * chapters and episodes in the route tree. It also stamps them onto the current and lastUnlockNext
 * anchors when those are present. CreateModel builds request models whose only parameter is the
 * event id.
 */
using ModelSuite;

namespace Game.Model {
	public class EventIndexModel : HomeIndexModel {

		public string eventType;
		public string eventId;

		/// <summary>
		/// Only eventId is passed as a request parameter; eventType is not sent.
		/// </summary>
		protected MODEL CreateModel<MODEL>() where MODEL : RESTModel, new() {
			MODEL model = new MODEL ();
			model.SetParameters (new string[]{ eventId });
			return model;
		}

		/// <summary>
		/// Overrides the hook that BuildFromJson calls after deserialising, so the tags are
		/// reapplied on every parse.
		/// </summary>
		protected override void Init() {
			SetEpisode ();
			SetDefaultCurrent ();
			if (current != null) {
				current.eventType = this.eventType;
				current.eventId = this.eventId;
			}
			if (lastUnlockNext != null) {
				lastUnlockNext.eventType = this.eventType;
				lastUnlockNext.eventId = this.eventId;
			}
		}

		private void SetEpisode() {
			if (route == null)
				return;

			foreach (var charaKey in route.Keys) {
				if (route [charaKey] == null)
					continue;
				if (route[charaKey].chapters == null)
					continue;

				foreach (var chapKey in route[charaKey].chapters.Keys) {
					if (route [charaKey].chapters [chapKey] == null)
						continue;
					// Chapters without an episodes dictionary are skipped before tagging, so they
					// keep whatever eventType and eventId they already had.
					if (route[charaKey].chapters[chapKey].episodes == null)
						continue;

					route[charaKey].chapters[chapKey].eventType = eventType;
					route[charaKey].chapters[chapKey].eventId = eventId;

					foreach (var typeKey in route[charaKey].chapters[chapKey].episodes.Keys) {
						if (route [charaKey].chapters [chapKey].episodes [typeKey] == null)
							continue;

						foreach (var nunKey in route[charaKey].chapters[chapKey].episodes[typeKey].Keys) {
							if (route [charaKey].chapters [chapKey].episodes [typeKey] [nunKey] == null)
								continue;

							route [charaKey].chapters [chapKey].episodes [typeKey] [nunKey].eventType = eventType;
							route [charaKey].chapters [chapKey].episodes [typeKey] [nunKey].eventId = eventId;
							
						}
					}

				}
			}
		}

	}
}
