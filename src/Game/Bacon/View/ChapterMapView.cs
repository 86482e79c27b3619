/*
 * Scene object for the chapter route map, driven by the scene lifecycle callbacks. OnLoad reads
 * the MapInitializer passed in the destination query and picks either an event model or the home
 * model, then initializes the chapter scroll view with its route and background transition. OnInit
 * sets the BGM and the footer back target, waits for the content fade, then plays the entry route
 * animation. OnGoto plays the exit animation when moving into a child scene. GotoEpisode opens the
 * episode map and passes the character, chapter and current event context along in a new
 * MapInitializer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Map = Game.Bacon.Map;
using SceneSuite;
using Game.Bacon.Sound;
using Game.Bacon.View.ChibiCharacter;
using DG.Tweening;
using Engine.Platform.Unity.NGUI.Dialog;
using Engine.Platform.Unity.NGUI;
using Engine.Common;
using Engine.Sound;
using Game.Manager;
using Engine.Platform.Unity;

namespace Game.Bacon.View
{
	public class ChapterMapView : SceneObject
	{
		private Engine.Platform.Unity.NGUI.InteractionView _view;
		public Map.ChapterScrollView chapter;
		
		private Model.HomeIndexModel _model;
		
		private int _eventId;
		private string _eventType;
		public string EventType { get { return _eventType; } }
		
		[SerializeField]
		private Engine.Platform.Unity.NGUI.InteractionView _helpBtn;

		void Awake()
		{
			if (_view == null)
			{
				_view = GetComponent<Engine.Platform.Unity.NGUI.InteractionView>();
				// The view starts fully transparent; OnLoad sets alpha to 1 once the model and the
				// route state are ready.
				_view.alpha = 0f;
			}
			
			// The help button is wired only when the user has a target character, and otherwise
			// destroyed; OnInit uses the same condition for the automatic story tutorial.
			if( Manager.UserDataManager.instance.userModel.targetCharaId != "0" )
			{
				_helpBtn.tappedAction += obj => ShowTutorial();
			}
			else
			{
				// 習得キャラがいないとぼこピー関連ステッカーを使えないので、実行させない
				UnityEngine.Object.Destroy(_helpBtn.gameObject);
			}
		}
		
		void Start()
		{

		}
		
		public override IEnumerator OnLoad()
		{
			if (SingletonBehaviour<LoadingView>.instance.HasLoading())
			{
				yield return StartCoroutine(SingletonBehaviour<LoadingView>.instance.Flush());
			}
			
			// 表示するModelの取得
			Map.MapInitializer initializer = SceneMediator.GetInstance().destinedSceneId.query.extraObject as Map.MapInitializer;
			// A MapInitializer with a positive eventId selects the event model and the event
			// background transition; no initializer, or eventId 0 or less, falls back to the home
			// model and the main route transition.
			if (initializer != null && 0 < initializer.eventId)
			{
				_eventId = initializer.eventId;
				_eventType = initializer.eventType;
				_model = Singleton<GameInstance>.instance.eventModel(_eventType, _eventId);
				chapter.Init(this, _model.targetCharacter, _model.route, _model.current, typeof(Map.EventRouteBgTransition));
			}
			else
			{
				_model = Singleton<GameInstance>.instance.homeModel;
				chapter.Init(this, _model.targetCharacter, _model.route, _model.current, typeof(Map.MainRouteBgTransition));
			}
			
			// 画面遷移時のみ
			if (SceneMediator.GetInstance().destinedSceneId.path != this.sceneId.path)
			{
				// 全ルート状態にして始まる
				StartCoroutine(chapter.OpenAllRouteTransition(true));
				
				// 画面への遷移なら...
				if (initializer != null && initializer.routeCharacterId != "0")
				{
					// This runs only when arriving from a different scene path: routes are set to
					// all-open, then to focused when a route character is given, or otherwise
					// closed. These coroutines are started but not awaited, and the chapter object
					// is hidden until OnInit reactivates it.
					StartCoroutine(chapter.FocusCurrentRouteTransition(true));
				}
				else
				{
					StartCoroutine(chapter.CloseAllRouteTransition(true));
				}
				chapter.gameObject.SetActive(false);
			}
			
			_view.alpha = 1f;
		}
		
		public override IEnumerator OnInit()
		{
			Singleton<AudioManagerHolder>.instance.audioManager.PlayBGM(BGM.Home.alias());

			// フッターを ホームへ
			SingletonBehaviour<FooterView>.instance.ShowHome();
			
			UpdateView();
			
			Map.MapInitializer initializer = SceneMediator.GetInstance().destinedSceneId.query.extraObject as Map.MapInitializer;
			// In an event, the footer back button goes to the event top with the type and id as
			// query values; otherwise it goes to home.
			if (initializer != null && 0 < initializer.eventId) 
			{
				// フッターの戻るボタンをイベントトップへ
				Query query = new Query(string.Empty);
				query.keyValues.Add("type", initializer.eventType);
				query.keyValues.Add("id", initializer.eventId.ToString());
				SingletonBehaviour<FooterView>.instance.SetPrevious("/Game/SingleEvent", query);
			}
			else
			{
				SingletonBehaviour<FooterView>.instance.SetPrevious("/Game/Home", null);
			}
			
			// FadeInがあれば待つ
			ContentFade.FadeIn();
			// This polls once per frame until the fade reports completion, so the route animations
			// start on a visible screen.
			while (!(ContentFade.FadeCompleted()))
				yield return null;
			
			// This is true when coming back from a child scene, because the scene just left has
			// this one as parent. The current route is then blurred if a route character is set,
			// otherwise all routes open. Any other arrival just opens all routes.
			if (SceneMediator.GetInstance().destinedSceneId.Equals(SceneMediator.GetInstance().departedSceneId.Parent))
			{
				chapter.gameObject.SetActive(true);
				
				if (initializer != null && initializer.routeCharacterId != "0")
				{
					yield return StartCoroutine(chapter.BlurCurrentRouteTransition());
				}
				else
				{
					yield return StartCoroutine(chapter.OpenAllRouteTransition());
				}
			}
			else
			{
				chapter.gameObject.SetActive(true);
				yield return StartCoroutine(chapter.OpenAllRouteTransition());
			}
			
			// ストーリーわかんない？ タップしてチュートリアル画像表示
			if (string.IsNullOrEmpty(_eventType) && Manager.UserDataManager.instance.userModel.targetCharaId != "0" &&
				!Manager.UserDataManager.instance.IsComplete(UserDataManager.TutorialType.Story)
			)
			{
				// The tutorial is marked complete before it is shown, so it appears at most once,
				// and only on the home route (empty event type).
				Manager.UserDataManager.instance.SetComplete(UserDataManager.TutorialType.Story, true);
				
				ShowTutorial();
			}
			
			// TapJoyへのCustom Event Placement送信 | Send Custom Event Placement to TapJoy
			LoggingManager.instance.TapJoyPlacement("ChapterMapView");
		}
		
		/// <summary>
		/// このシーンから遷移する前の処理
		/// </summary>
		public override IEnumerator OnGoto()
		{
			// 階層が深くなっている、つまりエピソード詳細に入っていく
			if (SceneMediator.GetInstance().destinedSceneId.Parent.Equals(SceneMediator.GetInstance().departedSceneId))
			{
				// This runs only when moving into a child scene; the focus or close animation
				// finishes before the chapter object is hidden.
				Map.MapInitializer initializer = SceneMediator.GetInstance().destinedSceneId.query.extraObject as Map.MapInitializer;
				if (initializer.routeCharacterId != "0")
				{
					yield return StartCoroutine(chapter.FocusCurrentRouteTransition());
				}
				else
				{
					yield return StartCoroutine(chapter.CloseAllRouteTransition());
				}
				chapter.gameObject.SetActive(false);
			}
		}
		
		/// <summary>
		/// このシーンから遷移した直後の処理
		/// </summary>
		public override IEnumerator OnUnLoad()
		{
			yield break;
		}
		
		public void UpdateView()
		{
			
		}
		
		/// <summary>
		/// チュートリアル画像を表示
		/// </summary>
		private void ShowTutorial()
		{
			Engine.Platform.Unity.NGUI.Dialog.SlideShowDialogContent content = (Engine.Platform.Unity.NGUI.Dialog.SlideShowDialogContent)Singleton<DialogStack>.instance.Push(DialogContentType.SlideShow).content;
			List<string> fileNames = new List<string>();
			for (int i=1; i<=Constants.storyTutorialImageCount; ++i)
			{
				// This builds names 1 through storyTutorialImageCount with two-digit padding; for
				// example, i = 3 gives "story_tutorial_03.png" and i = 12 gives
				// "story_tutorial_12.png".
				fileNames.Add("story_tutorial_" + i.ToString().PadLeft(2,'0') + ".png");
			}
			content.span = 570;	// スワイプで動く画像の距離量を調整
			content.AsyncSetImages(fileNames);	// SPEC-420
			content.dialog.OnConfirmPop();
		}
		
		/// <summary>
		/// このシーンから指定IDのキャラのエピソードへ飛ばす
		/// </summary>
		public void GotoEpisode(int character_id, int chapter_no)
		{
			// サウンド
			Singleton<AudioManagerHolder>.instance.audioManager.PlaySE(SE.OK.alias());
			
			// で、そこへ飛ぶ君
			SceneId sid = new SceneId(SceneMediator.GetInstance().currentSceneId.path + "/EpisodeMap");
			// The destination is a child path of the current scene; copying _eventId and
			// _eventType lets the episode map keep the same event context.
			Map.MapInitializer initializer = new Map.MapInitializer();
			initializer.routeCharacterId = character_id.ToString();
			initializer.chapterNo = chapter_no;
			initializer.eventId = _eventId;	// イベントのIDもセットする
			initializer.eventType = _eventType;	// イベントのタイプもセットする
			sid.query.SetExtraObject(initializer);
			SceneMediator.GetInstance().Goto(sid);
		}
	}
}
