/*
 * Fills a dialog with one tappable banner for each available event in the game's home model,
 * stacked downward from a template view. Tapping a banner opens that event's scene after the
 * dialog closes. The template is cloned and then destroyed, and a dummy widget is sized to the
 * list.
 */
using UnityEngine;
using System.Collections.Generic;

using Engine.Platform.Unity.NGUI;
using Engine.Platform.Unity.NGUI.Dialog;

namespace Game.Bacon.View.Home {
	internal class EventListConfirmData : EventData {
		public Game.Model.MasterModel.EventModel ev;
		public EventListConfirmData( Game.Model.MasterModel.EventModel ev ){
			this.ev = ev;
		}
	}

	public class EventListContent : DialogContent {

		[SerializeField] InteractionView _src;

		[SerializeField] UILabel         _label;
		[SerializeField] UIWidget        _dummyWidget;


		override public void Init(){
			Vector3 basicPos = new Vector3(0, 440, 0);
			List<Game.Model.EventSummaryModel> evList = Engine.Common.Singleton<GameInstance>.instance.homeModel.eventInfo;
			if( null == evList || 0 == evList.Count ){
				// With no events, only the label is enabled and the template _src stays in place.
				_label.enabled = true;
				return;
			}

			for( int i = 0; i < evList.Count; i++ ){

				if( false == evList[i].master().available() ){
					continue;
				}

				var tmp = GameObject.Instantiate<InteractionView>( _src );
				tmp.transform.ResetTo( gameObject );
				// Position follows the list index, so an event skipped as unavailable still leaves
				// its 150-unit slot empty.
				tmp.transform.localPosition = basicPos + _src.gameObject.transform.localPosition + Vector3.down * (150 * i);
				tmp.tappedAction += OnTapped( evList[i] );

				string url = Manager.UserDataManager.instance.gitai ? Game.Model.ModelHelper.EventGitaiMiddleBannerImageURL( evList[i].type, evList[i].id ) : Game.Model.ModelHelper.EventMiddleBannerImageURL( evList[i].type, evList[i].id );
				tmp.GetComponent<UITexture>().AsyncRawLoad( url, obj => { 
					obj.MakePixelPerfect();
					// Runs after each banner's texture loads: the banner is resized to its pixels
					// before InclusionWidgetSize.Fix runs.
					GetComponent<InclusionWidgetSize>().Fix();
				} );
			}

			if( null != _dummyWidget ){
				_dummyWidget.height = (int)(150 * evList.Count);
			}

			Destroy( _src.gameObject );
		}

		private System.Action<Object> OnTapped( Game.Model.EventSummaryModel ev ){
			return obj => { 

				// Navigation waits for onAfterDismiss, so the move to the sibling SingleEvent
				// scene with type and id happens only after Confirm closes the dialog.
				dialog.onAfterDismiss += ( sender, e ) => { 

					var id = new SceneSuite.SceneId( SceneSuite.SceneMediator.GetInstance().currentSceneId.Parent.path + "/SingleEvent" );
					id.query.keyValues.Add( "type", ev.type );
					id.query.keyValues.Add("id", ev.id);
					SceneSuite.SceneMediator.GetInstance().Goto( id, false );
				};

				dialog.Confirm( null );
			};
		}
	}
}
