/*
 * Scene object for the episode map of one chapter. OnLoad reads the MapInitializer passed as the
 * destination scene's extra object, picks the home or event model, collects the matching chapter
 * nodes, initialises the scroll view with a main or event layout and loads the background. OnInit
 * shows the view, fades in, waits for the fade, then plays the release and premium appeal
 * transitions for the episodes prepared in OnLoad. Confirming the skip button runs OnSkipProcess,
 * which plays through each main episode, rebuilds the home model and swaps the map for a
 * target-selection view that leads to the home scene.
 */
using Engine.Platform.Unity;
using Engine.Platform.Unity.NGUI;
using Engine.Platform.Unity.NGUI.Dialog;
using Engine.Common;
using Engine.Platform.Unity.Asset;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Bacon.Map;
using Game.Model;
using Game.Bacon.Novel;
using Game.Bacon.Sound;

namespace Game.Bacon.View
{
	public class EpisodeMapView : SceneSuite.SceneObject
	{
		public EpisodeScrollView episode;

		private InteractionView _view;

		public static Color disabledColor = new Color (0.5f, 0.5f, 0.5f, 0.3f);
		public static Color nextColor = new Color (0.5f, 0.423529412f, 0.050980393f, 0.8f);
		public static Color openedColor = new Color (0.0f, 0.423529412f, 5.0f, 0.8f);

		private HomeIndexModel _model;
		private MapInitializer _initializer;
		private RouteNodeModel _routeModel;
		private ChapterNodeModel _chapterModel;

		[SerializeField]
		UITexture _bg;

		/// <summary>
		/// Created empty on the first Awake; later Awakes see them non-null, so the same static
		/// instances are kept across scene objects.
		/// </summary>
		public static Dictionary<String, String> bgDict;
		public static Dictionary<String, String> bgAliasDict;

		private void Awake ()
		{
			if (_view == null) {
				_view = GetComponent<InteractionView> ();
				// The view starts transparent, and OnInit sets alpha to 1 once content is ready.
				_view.alpha = 0.0f;
			}

			if (bgDict == null) {
				bgDict = new Dictionary<String, String> ();
				bgAliasDict = new Dictionary<String, String> ();
			}
		}

		private void Start()
		{

		}

		public override System.Collections.IEnumerator OnPreLoad ()
		{
			yield break;
		}

		public override System.Collections.IEnumerator OnLoad ()
		{
			Singleton<Engine.Sound.AudioManagerHolder>.instance.audioManager.PlayBGM (Sound.BGM.Home.alias (), 0.25f);

			// Every later step reads this initializer, so the scene must be entered with a
			// MapInitializer as the query's extra object, since the as-cast yields null otherwise.
			_initializer = SceneSuite.SceneMediator.GetInstance ().destinedSceneId.query.extraObject as MapInitializer;

			// An empty event type selects the home model, and any other type selects the event
			// model keyed by type and id.
			if (String.IsNullOrEmpty (_initializer.eventType)) {
				_model = Singleton<GameInstance>.instance.homeModel;

			} else {
				_model = Singleton<GameInstance>.instance.eventModel (_initializer.eventType, _initializer.eventId);
			}

			_routeModel = _model.route [_initializer.routeCharacterId];

			// Collects every chapter node of the route whose master chapter number matches; at
			// least one must match for chapterList[0], which supplies the background and the skip
			// episodes.
			List<ChapterNodeModel> chapterList = new List<ChapterNodeModel> ();
			foreach (var cm in _routeModel.chapters.Values) {
				if (_initializer.chapterNo == cm.master ().chapterNo) {
					chapterList.Add (cm);
				}
			}
			_chapterModel = chapterList [0];
			
			StoryAnchorInfoModel info = _model.current;
			
			// A positive event id selects the event layout; zero or negative selects the main
			// layout.
			if(0 < _initializer.eventId){
				episode.Init(this, _routeModel, chapterList, typeof(EventEpisodeScrollLayout));
			}else{
				episode.Init(this, _routeModel, chapterList, typeof(MainEpisodeScrollLayout));
			}
			// Stored so OnInit can scroll to and animate the released episodes after the fade-in.
			_releasedList = episode.PrepareReleaseTransition ( _initializer.unlockEpisodeId, _initializer.unlockMiniEpisodeId, _initializer.unlockLastEpisodeId);

			episode.Focus (info);
			
			_bg.SetImage (_chapterModel.master ().backgroundFilename, obj => {
				obj.transform.localScale = Vector3.one * 5.0f; 
			});

			// The skip button is offered only outside events and while the user's target chara id
			// is "0".
			if (String.IsNullOrEmpty (_initializer.eventType) && "0" == Game.Manager.UserDataManager.instance.userModel.targetCharaId) {
				_skipBtn.gameObject.SetActive (true);
				_skipBtn.tappedAction += OnSkipTapped;
			}
			yield break;
		}

		public override System.Collections.IEnumerator OnInit ()
		{
			UpdateView ();
			_view.alpha = 1.0f;

			MapInitializer initializer = SceneSuite.SceneMediator.GetInstance ().destinedSceneId.query.extraObject as MapInitializer;
			
			SingletonBehaviour<FooterView>.instance.ShowHome ();
			// Going back leads to the chapter map with the same initializer.
			SingletonBehaviour<FooterView>.instance.SetPrevious ("/Game/ChapterMap", new SceneSuite.Query (String.Empty, initializer));
			ContentFade.FadeIn (null, 0.25f);

			if (_releasedList != null) {
				// Only a single released episode is scrolled to; with none or several, the
				// position set by Focus in OnLoad stays.
				if (_releasedList.Count == 1) {
					episode.ScrollTo (_releasedList [0].episodeModel);
				}
			}
			
			// フェードインが終了するまで待つ
			while (!ContentFade.FadeCompleted()) {
				yield return null;
			}
			
			// The transitions run only after the fade-in, so they play while the map is fully
			// visible.
			yield return StartCoroutine(episode.ReleaseTransition(_releasedList));
			yield return StartCoroutine(episode.PremiumAppealTransition(_initializer.eventType, _initializer.eventId.ToString(), _chapterModel.master (), _releasedList));
		}

		public override System.Collections.IEnumerator OnGoto ()
		{
			// フェードインが終了するまで待つ
			while (!ContentFade.FadeCompleted()) {
				yield return null;
			}
			
			if (SceneSuite.SceneMediator.GetInstance ().destinedSceneId.Equals (SceneSuite.SceneMediator.GetInstance ().departedSceneId.Parent)) {
				yield break;
			}
		}
		
		public override System.Collections.IEnumerator OnUnLoad ()
		{
			// Unloads the background asset by the same file name SetImage loaded in OnLoad.
			Singleton<GameInstance>.instance.assetPool.Unload (_chapterModel.master ().backgroundFilename);
			yield break;
		}
		
		public void UpdateView ()
		{

		}

		[SerializeField]
		InteractionView _skipBtn;

		private List<EpisodeNodeView> _releasedList;

		void OnSkipTapped(UnityEngine.Object obj){
			Singleton<DialogStack>.instance.PushCommonDialog ("プロローグスキップ", "プロローグをスキップし、\n調査対象人物を選択します。\n\n※プロローグストーリーは\n後からも読むことができます\n",
			                                                  () => {
				// The first callback starts the skip coroutine; the dialog itself does no work.
				StartCoroutine(OnSkipProcess());
			} , null
			);
		}

		IEnumerator OnSkipProcess ()
		{
			var episodeModels = _chapterModel.episodes["main"];
			int count = episodeModels.Count;
			
			MasterModel.EpisodeModel[] ms = new MasterModel.EpisodeModel[count];
			
			// Each episode goes to slot episodeNo − 1, so ms ends up in episode order; numbers
			// must run 1..count without gaps or an index or null slot fails.
			foreach(var episodeModel in episodeModels.Values) {
				MasterModel.EpisodeModel m = episodeModel.master ();
				ms [m.episodeNo - 1] = m;
			}
			
			// Progress uses a fixed total of 30, three steps per episode; for example, index 2
			// reports steps 7, 8 and 9 with fractions 6/30, 7/30 and 8/30.
			SingletonBehaviour<LoadingView>.instance.SetProgress(0, 30, 0.0f);
			SingletonBehaviour<LoadingView>.instance.Show ();
			
			for (int i = 0; i < ms.Length; i++) {
				StoryStartModel startModel = _model.CreateStoryStartModel();
				startModel.episodeGroup = ms[i].episodeGroup;
				startModel.episodeId = int.Parse(ms[i].episodeId);

				if(0 == ms[i].unlockConditions.Count){
					// Episodes with no unlock conditions are started with the auto_unlock flag.
					startModel.unlockFlag = "auto_unlock";
				}

				// Each request waits for the previous one, because the result and like updates
				// reuse the session id returned by the start request.
				yield return StartCoroutine(startModel.Build());
				
				SingletonBehaviour<LoadingView>.instance.SetProgress( i*3 + 1, 30, i*3 / 30.0f);
				StoryResultModel resultModel = _model.CreateStoryResultModel();
				// Each result records the first choice as successful with no CG names, and the
				// like value is set to 0.
				resultModel.choiceIndex = 0;
				resultModel.choiceSusccess = true;
				resultModel.episodeSessionId = startModel.episodeSessionId;
				resultModel.cgNames = new String[0];
				yield return StartCoroutine(resultModel.Build());
				
				SingletonBehaviour<LoadingView>.instance.SetProgress( i*3 + 2, 30, (i*3 +  1) / 30.0f);
				StoryUpdateLikeModel updateModel = _model.CreateStoryUpdateLikeModel();
				updateModel.episodeSessionId = startModel.episodeSessionId;
				updateModel.currentLike = 0;
				yield return StartCoroutine(updateModel.Build());

				SingletonBehaviour<LoadingView>.instance.SetProgress( i*3 + 3, 30, (i*3 +  2) / 30.0f);
			}
			
			// After all episodes are played through, a fresh home model is built and replaces the
			// global one.
			HomeIndexModel model = new HomeIndexModel();
			yield return StartCoroutine (model.Build ());
			Singleton<GameInstance>.instance.SetHomeModel (model);
			
			SingletonBehaviour<LoadingView>.instance.Hide ();
			SingletonBehaviour<LoadingView>.instance.Cleanup ();
			
			SingletonBehaviour<HeaderView>.instance.Hide ();
			SingletonBehaviour<HeaderView>.instance.Hide ();
			
			ContentFade.FadeOut (null, 0.25f);
			
			// The old map objects are destroyed only after the fade-out completes, so the swap
			// stays hidden.
			while (!ContentFade.FadeCompleted()) {
				yield return null;
			}
			
			Destroy(_bg.transform.parent.gameObject);
			Destroy (_skipBtn.gameObject);
			Destroy (episode.gameObject);

			// The selection view is created from a Resources prefab and placed under this object.
			GameObject c = (GameObject)GameObject.Instantiate (Resources.Load<GameObject> ("Prefabs/Novel/SelectTarget"));
			c.transform.ResetTo (this.gameObject);
			Dictionary<string, MasterModel.CharacterModel> dict = new Dictionary<string, MasterModel.CharacterModel> ();
			foreach (var m in Singleton<GameInstance>.instance.masterModel.character.Values) {
				// Only characters of type 3 are offered, keyed by charaId; a repeated charaId
				// would make Add throw.
				if (m.type == 3) {
					dict.Add (m.charaId, m);
				}
			}
			c.GetComponent<SelectTargetView> ().Init (dict, OnSelectTarget);
			ContentFade.FadeIn (null, 0.25f);
			
			SingletonBehaviour<FooterView>.instance.StoryMode ();
			SingletonBehaviour<FooterView>.instance.Show ();

			while (!ContentFade.FadeCompleted()) {
				yield return null;
			}
			
			// Input is re-enabled once the selection view has fully faded in.
			Engine.Platform.Unity.UICameraSet.EnableUI (true);
		}

		void OnSelectTarget(String chara_id){
			StartCoroutine (OnSelectTargetProcess (chara_id));
		}
		
		IEnumerator OnSelectTargetProcess (String chara_id)
		{
			// Input stays disabled while the character selection request is built.
			UICameraSet.EnableUI (false);
			
			SingletonBehaviour<UIResolution>.instance.SetPortrait ();

			CharacterSelectModel select_model = _model.CreateCharacterSelectModel ();
			select_model.charaId = int.Parse (chara_id);
			yield return StartCoroutine (select_model.Build ());
			
			UICameraSet.EnableUI (true);
			
			//空でいれておくと勝手にHomeIndexModelをビルドしてしまう
			Singleton<GameInstance>.instance.SetHomeModel (null);
			
			// The fade-out is not waited on; Goto is called right away.
			ContentFade.FadeOut (null, 0.25f);
			
			SceneSuite.SceneId nextSceneId = new SceneSuite.SceneId ("/Game/Home");

            SceneSuite.SceneMediator.GetInstance ().Goto(nextSceneId, false);
		}

		public int EnoughDiamond (EpisodeNodeModel ep, int condition_index)
		{
			return ep.master ().enoughRelaseDiamond (condition_index);
		}

		public bool EnoughItem (EpisodeNodeModel ep, int condition_index)
		{
			return ep.master ().enoughReleaseItem (condition_index, _routeModel.charaId, _model);
		}
		
		public void UnlockStory (EpisodeNodeModel ep, int condition_index, Action oncomplete)
		{
			Game.Model.ModelHelper.UnlockStory (this, _model, _initializer.eventType, _initializer.eventId.ToString (), ep, condition_index, oncomplete);
		}
		
		public void StartStory (RouteNodeModel route, EpisodeNodeModel ep)
		{
            // On the first landscape episode the tutorial is marked complete before the slides are
            // shown, so they appear at most once, and the story starts only from the confirm
            // callback.
            if(ep.master().isLandscape &&
                !Game.Manager.UserDataManager.instance.IsComplete(Game.Manager.UserDataManager.TutorialType.Landscape)){

                Game.Manager.UserDataManager.instance.SetComplete (Game.Manager.UserDataManager.TutorialType.Landscape, true);

                var d = (Engine.Platform.Unity.NGUI.Dialog.SlideShowDialogContent)Singleton<DialogStack>.instance.Push(
                    Engine.Platform.Unity.NGUI.Dialog.DialogContentType.SlideShow
                    ).content;

                var ns = new List<String>(){

                    "love_tutorial_00.png"
                };
                
                d.span = 570;
                d.AsyncSetImages (ns);
                d.dialog.OnConfirmPop ();

                d.dialog.OnConfirmEvent (() => {

                    Game.Model.ModelHelper.StartStory (this, _model, _initializer.eventType, _initializer.eventId.ToString (), route, ep);                });
            }else{
                // Any other episode starts immediately with the current event type and id.
                Game.Model.ModelHelper.StartStory (this, _model, _initializer.eventType, _initializer.eventId.ToString (), route, ep);
            }
		}
	}
}
