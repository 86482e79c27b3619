/*
 * Hands the available events to a PageControll as paged banners. It keeps a map from each banner
 * view to its event, so the banners can be reloaded when the gitai flag changes. Tapping a banner
 * goes to the sibling SingleEvent scene with the event's type and id.
 */
using UnityEngine;
using System.Collections.Generic;

using Game.Model;
using Engine.Platform.Unity.NGUI;
using Engine.Platform.Unity;
using DG.Tweening;

namespace Game.Bacon.View.Home{
	public class EventRollView : MonoBehaviour {

		[SerializeField] InteractionView _src;

		private Dictionary<InteractionView,EventSummaryModel> _gitaiDict;

		// Use this for initialization
		public void Init (List<EventSummaryModel> summary_model) {
			_gitaiDict = new Dictionary<InteractionView, EventSummaryModel>();
			List<EventSummaryModel> ev_val = new List<EventSummaryModel>();
			foreach( EventSummaryModel summary in summary_model ){
				if (ModelHelper.FetchEventInfoModel(summary.type, summary.id).available ()) {
					ev_val.Add( summary );
				}
			}
			// Passes the template, 450 and the filtered list, with ItemInit and ItemTapped as the
			// callbacks.
			this.GetComponent<PageControll>().Init<EventSummaryModel>( _src, 450, ev_val, ItemInit, ItemTapped );
		}

		private void ItemInit( InteractionView interaction, EventSummaryModel model){
			// Dictionary.Add throws if the same view is added twice before a new Init recreates
			// the map.
			_gitaiDict.Add( interaction, model );
			string url =  Manager.UserDataManager.instance.gitai ? Game.Model.ModelHelper.EventGitaiMiddleBannerImageURL( model.type, model.id ) : Game.Model.ModelHelper.EventMiddleBannerImageURL( model.type, model.id );
			interaction.GetComponent<UITexture>().AsyncRawLoad( url );
		}

		private void ItemTapped( InteractionView interaction, EventSummaryModel model){

			var id = new SceneSuite.SceneId( SceneSuite.SceneMediator.GetInstance().currentSceneId.Parent.path + "/SingleEvent" );
			id.query.keyValues.Add("type", model.type);
			id.query.keyValues.Add("id", model.id);
			SceneSuite.SceneMediator.GetInstance().Goto( id, false );
		}

		void Start(){
			// The subscription starts in Start, so a flag change before Start is missed.
			Manager.UserDataManager.instance.gitaiListener += Gitai;
		}

		void OnDestroy(){
			Manager.UserDataManager.instance.gitaiListener -= Gitai;
		}

		/// <summary>
		/// Before Init the map is null and nothing happens; after Init, every banner is cleared and
		/// reloaded with the URL chosen by the manager's current flag.
		/// </summary>
		private void Gitai( bool gitai ){
			if( null == _gitaiDict ){
				return;
			}

			foreach ( var key in _gitaiDict.Keys ) {

				var model = _gitaiDict[key];

				InteractionView v = key;
				UITexture widget = v.GetComponent<UITexture>();
				widget.mainTexture = null;
				string url = Manager.UserDataManager.instance.gitai ? Game.Model.ModelHelper.EventGitaiMiddleBannerImageURL( model.type, model.id ) : Game.Model.ModelHelper.EventMiddleBannerImageURL( model.type, model.id );
				widget.AsyncRawLoad( url );
			}
		}
	}
}
