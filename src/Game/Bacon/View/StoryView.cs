/*
 * Runs one story episode as a scene. On load it hides the header, footer and background and reads
 * a StoryInitializer from the scene query. It may show a chapter eyecatch, downloads the define
 * and story texts (with retries) when the define text is not already set, and then creates one of
 * three interpreter prefabs, chosen by a marker in the story text. From there the interpreter's
 * events drive the flow. The "onload" trigger ends the loading screen. Suspend saves the read
 * position to the server and returns Home. Finish posts the result, plays a clear animation, shows
 * result, like and optional review dialogs, updates the like count, refreshes the home or event
 * model and moves to the episode map. The fields _storyInitializer, _novel, _resultModel, _like,
 * _mapInitializer and the retry counter carry state between these asynchronous steps.
 */
using System.Collections;
using System.Collections.Generic;
using SceneSuite;
using Engine.Common;
using Engine.Platform.Unity;
using Engine.Platform.Unity.NGUI.Dialog;
using Engine.Sound;
using Engine.Platform.Unity.NGUI;
using Elranix;
using Game.Model;
using UnityEngine;
using Game.Bacon.Novel;
using Game.Bacon.Map;
using Game.Manager;
using static Game.Model.MasterModel;

namespace Game.Bacon.View
{
    public class StoryView : SceneObject {
        /// <summary>
        /// LoadDefine and LoadStory share this counter, and it is never reset on success. With 10,
        /// failed attempts across both loads add up, and the error popup appears on the tenth
        /// failure overall.
        /// </summary>
        private int retry = 10;

        //各種エピソードの差し替え
        public NovelBaseInterpreter normalSrc;
		/// <summary>
		/// Template for "initialize_line": portrait layout with the footer hidden.
		/// </summary>
		public NovelBaseInterpreter lineSrc;
        /// <summary>
        /// Template for "initialize_romance": landscape layout, and the instance is flagged
        /// isRomance.
        /// </summary>
        public NovelBaseInterpreter romanceSrc;

        /// <summary>
        /// Comes from the destination scene query's extra object. LoadDefine and LoadStory write
        /// the downloaded texts back into it, and it also carries the resume position, the choices
        /// and the session id used by every server model.
        /// </summary>
        private StoryInitializer _storyInitializer;
        /// <summary>
        /// Set only for the first episode of a non-prologue chapter. ResourceLoadFinish waits on
        /// its animation and then destroys it.
        /// </summary>
        private ChapterStartView _eyecatch;
        private NovelBaseInterpreter _novel;
        /// <summary>
        /// Starts from the result's currentLike and is raised by OnLike up to maxLike. The final
        /// value is sent by the like update models.
        /// </summary>
        private int _like;
        private StoryResultModel _resultModel;
        /// <summary>
        /// Built in FinishProcess and handed to the EpisodeMap scene as its extra object in
        /// OkProcess.
        /// </summary>
        private MapInitializer _mapInitializer;

		private void Start () {
		
		}

        public override IEnumerator OnPreLoad() {
            yield break;
        }

        public override IEnumerator OnLoad () {
            // Paired with the removal in OnUnLoad, so the handler only receives gitai changes
            // while this scene is loaded.
            UserDataManager.instance.gitaiListener += OnGitai;
			SingletonBehaviour<HeaderView>.instance.Hide();
			SingletonBehaviour<FooterView>.instance.Hide();
			SingletonBehaviour<BackgroundView>.instance.Hide();
            Singleton<AudioManagerHolder>.instance.audioManager.StopBGM(0.5f);
            // The previous scene must have put a StoryInitializer into the destination query.
            // Every later step reads from it.
            _storyInitializer = SceneMediator.GetInstance().destinedSceneId.query.extraObject as StoryInitializer;
            _eyecatch = null;
            // Example: episode 1 of an ordinary chapter shows the eyecatch; the prologue or
            // episode 2 goes straight to the loading view. End chapters show only the title, with
            // the index number left blank.
            if(!_storyInitializer.chapter.isPrologue && _storyInitializer.episode.episodeNo == 1){
                _eyecatch = _storyInitializer.chapter.startEyecatchPrefab().GetComponent<ChapterStartView>();
                _eyecatch.transform.ResetTo(gameObject);
                if(_storyInitializer.chapter.isEnd){
                    _eyecatch.number.text = string.Empty;
                    _eyecatch.title.text = _storyInitializer.chapter.title;
                }else{
                    _eyecatch.number.text = _storyInitializer.chapter.IndexText(_storyInitializer.episode);
                    _eyecatch.title.text = _storyInitializer.chapter.title;
                }
                // With an eyecatch, the loading view appears only after the eyecatch's finish
                // event, so the two do not overlap.
                _eyecatch.onFinishEvent += ()=>{
                    SingletonBehaviour<LoadingView>.instance.Show();
                };
                ContentFade.FadeIn();
            }else{
                SingletonBehaviour<LoadingView>.instance.Show();
            }
            // When the define text is already present, both downloads are skipped. The story text
            // is then expected to be set on the initializer as well.
            if(string.IsNullOrEmpty(_storyInitializer.define)){
                LoadDefine();
            }else{
                StartStory();
            }
            yield break;
        }

        public override IEnumerator OnInit () {
            yield break;
        }

        public override IEnumerator OnGoto () {
            // Restores the header, footer and background that OnLoad hid, then holds the
            // transition until the current fade has completed.
            SingletonBehaviour<HeaderView>.instance.Show();
            SingletonBehaviour<FooterView>.instance.Show();
            SingletonBehaviour<FooterView>.instance.NormalMode();
            SingletonBehaviour<BackgroundView>.instance.Show();
            while(!ContentFade.FadeCompleted()){
                yield return null;
            }
        }

        public override IEnumerator OnUnLoad () {
            UserDataManager.instance.gitaiListener -= OnGitai;
            yield break;
        }

        //Load Define
        private void LoadDefine(){
            // On success this stores the text and chains into LoadStory, so the story download
            // always follows the define download. On failure it calls itself again while the
            // shared retry counter stays positive.
            Singleton<AudioManagerHolder>.instance.audioManager.StopBGM(1);
            StoryLoader.Load(this,"define",(string obj)=>{
                _storyInitializer.define = obj;
                LoadStory();
            },(obj)=>{
                retry--;
                if(0 < retry){
                    LoadDefine();
                }else{
                    // When retries run out, confirming the popup goes to the Home scene beside the
                    // current one, built as the parent path plus "/Home".
                    Singleton<DialogStack>.instance.PushCommonPopup("エラー","ストーリーの読み込みに失敗しました",()=>{
                        SceneId next = new SceneId(SceneMediator.GetInstance().currentSceneId.Parent.path + "/Home");
                        SceneMediator.GetInstance().Goto(next);
                    });
                }
            });
        }

        //Load Story
        private void LoadStory(){
            // The file name comes from the episode and the event id. Retries use the same counter
            // that LoadDefine may already have reduced.
            string filename = _storyInitializer.episode.filename(_storyInitializer.eventId);
            StoryLoader.Load(this,filename,(string obj)=>{
                _storyInitializer.story = obj;
                StartStory();
            },(obj)=>{
                retry--;
                if(0 < retry){
                    LoadStory();
                }else{
                    string error = string.Empty;
                    Singleton<DialogStack>.instance.PushCommonPopup("エラー","ストーリーの読み込みに失敗しました" + error,()=>{
                        SceneId next = new SceneId(SceneMediator.GetInstance().currentSceneId.Parent.path + "/Home");
                        SceneMediator.GetInstance().Goto(next);
                    });
                }
            });
        }

        //Start Story
        private void StartStory(){
            // The footer is shown first and then reconfigured below, according to the layout
            // chosen.
            SingletonBehaviour<FooterView>.instance.Show();
            _novel = null;
            CameraSet.Fetch("UI").backgroundColor = Color.black;
            // The markers are checked in the order normal, line, romance. A text containing more
            // than one marker uses the first match.
            if(_storyInitializer.story.Contains("initialize_normal")){
                SingletonBehaviour<UIResolution>.instance.SetPortrait();
                _novel = GameObject.Instantiate<NovelBaseInterpreter>(normalSrc);
                SingletonBehaviour<FooterView>.instance.StoryMode();
            }else if(_storyInitializer.story.Contains("initialize_line")){
                SingletonBehaviour<UIResolution>.instance.SetPortrait();
                _novel = GameObject.Instantiate<NovelBaseInterpreter>(lineSrc);
                SingletonBehaviour<FooterView>.instance.Hide();
            }else if(_storyInitializer.story.Contains("initialize_romance")){
                SingletonBehaviour<UIResolution>.instance.SetLandscape();
                _novel = GameObject.Instantiate<NovelBaseInterpreter>(romanceSrc);
                _novel.isRomance = true;
                SingletonBehaviour<FooterView>.instance.StoryMode();
            }
            // The interpreter is parented under this scene object and subscribed to before Init,
            // so no event is missed.
            _novel.transform.ResetTo(gameObject);
            _novel.onFinish += OnFinish;
            _novel.onSuspend += OnSuspend;
            _novel.onError += (string error_string)=>{

            };
            _novel.onProcess += (int process_line)=>{

            };
            _novel.onLoadProgress += (int current_count, int max_count, float current_item_progress)=>{
                // Overall fraction of the load. Example: item 2 of 4 that is half loaded gives
                // (0.5 + 2) / 4 = 0.625.
                var progress = (current_item_progress + (float)current_count) / max_count;
                SingletonBehaviour<LoadingView>.instance.SetProgress(current_count, max_count, progress);
            };
            _novel.onTrigger += (ArgsStack args,IProcess process)=>{
                // The script raises the "onload" trigger once its resources are ready. The running
                // process is passed on so ResourceLoadFinish can pause it behind the eyecatch.
                if("onload" == args.String(0)){
                    StartCoroutine(ResourceLoadFinish(process));
                }
            };
            _novel.Init();
            // The define text is loaded before the story text, matching the order of the two
            // downloads.
            _novel.LoadText(_storyInitializer.define);
            _novel.LoadText(_storyInitializer.story);
            // Four volume registers default to 1.0. The target character register comes from the
            // initializer.
            _novel.SetDefaultRegister("vol_知夏",1.0f);
            _novel.SetDefaultRegister("vol_一秋",1.0f);
            _novel.SetDefaultRegister("vol_春人",1.0f);
            _novel.SetDefaultRegister("vol_真冬",1.0f);
            _novel.SetDefaultRegister("current_target_character_id",_storyInitializer.targetCharacterId);
            // The markers in the script text are replaced with the hero's family and given names
            // from the user data.
            _novel.SetReplaceString("＠苗字＠＠",UserDataManager.instance.heroLastName);
            _novel.SetReplaceString("＠名前＠＠",UserDataManager.instance.heroFirstName);
            _novel.SetReplaceString("＠３","ＬＩＥＮ");
            _novel.SetSelectedChoice(_storyInitializer.choicedIndex);
            // A non-negative tap count means a suspended read is being resumed at that tap, with
            // the saved choices. A negative count starts from the beginning.
            if(0 <= _storyInitializer.taps){
                _novel.Resume(_storyInitializer.taps,new List<int>(_storyInitializer.choicingIndex));
            }
            _novel.gameObject.SetActive(true);
            _novel.Run();
        }

        private IEnumerator ResourceLoadFinish(IProcess process){
            // With an eyecatch, the story process is paused until the eyecatch animation ends and
            // the screen has faded out. It then resumes under a fade-in and the eyecatch is
            // destroyed.
            if(null != _eyecatch){
                process.Stop();
                while(!_eyecatch.AnimationFinished){
                    yield return null;
                }
                ContentFade.FadeOut();
                while(!ContentFade.FadeCompleted()){
                    yield return null;
                }
                process.Play();
                ContentFade.FadeIn();
                if(null != _eyecatch){
                    GameObject.Destroy(_eyecatch.gameObject);
                }
            }
            SingletonBehaviour<LoadingView>.instance.Hide();
            SingletonBehaviour<LoadingView>.instance.Cleanup();
            // Only fresh starts fade in here. Resumed reads skip this fade-in.
            if(_storyInitializer.taps < 0){
                ContentFade.FadeIn();
            }
            // The current gitai state is checked right away, so the landscape warning also appears
            // when gitai was already on before the story opened.
            if(_novel.isRomance){
                OnGitai(UserDataManager.instance.gitai);
            }
        }

        /// <summary>
        /// The tutorial flag is set before the popup is pushed, so the warning is shown at most
        /// once per user, and only during romance stories.
        /// </summary>
        public void OnGitai(bool gitai){
            if(gitai && _novel.isRomance){
                if(!UserDataManager.instance.IsComplete(UserDataManager.TutorialType.RomanceGitai)){
                    UserDataManager.instance.SetComplete(UserDataManager.TutorialType.RomanceGitai,true);
                    Singleton<DialogStack>.instance.PushCommonPopup("横画面の擬態警告","横画面プレイ中の擬態機能は、\n泉さんのお料理レシピによる\n全画面擬態となります\n（擬態解除でストーリーを読むことができます）",null);
                }
            }
        }

        //Suspend
        public void OnSuspend(){
            // Only confirming the dialog starts SuspendProcess. Cancel just closes the dialog.
            Singleton<DialogStack>.instance.Push("StorySuspend").OnConfirmPop().OnCancelPop().OnConfirmEvent(()=>{
                StartCoroutine(SuspendProcess());
            });
        }

        private IEnumerator SuspendProcess(){
            // The fade-out runs while the suspend request is built. The tap position and the first
            // choice are saved.
            ContentFade.FadeOut();
            StorySuspendModel resume_model = _storyInitializer.homeModel.CreateStorySuspendModel();
            resume_model.taps = _novel.read.tap;
            resume_model.episodeSessionId = _storyInitializer.sessionId;
            var choice = _novel.HeapValue("choicing_index_0");
            // Example: a heap value of 2.0 saves {2}, while a missing or negative value saves an
            // empty array.
            if(choice.HasValue && 0.0f <= choice.Value){
                resume_model.choiceIndexs = new int[1]{(int)choice.Value};
            }else{
                resume_model.choiceIndexs = new int[0];
            }
            yield return StartCoroutine(resume_model.Build());

            if(resume_model.IsSuccess()){
                // Clearing the cached home model lets Home rebuild it. The layout goes back to
                // portrait first, because a romance story runs in landscape.
                GameInstance.instance.SetHomeModel(null);
                while(!ContentFade.FadeCompleted()){
                    yield return null;
                }
                SingletonBehaviour<UIResolution>.instance.SetPortrait();
                SceneId nextSceneId = new SceneId(SceneMediator.GetInstance().currentSceneId.Parent.path + "/Home");
                SceneMediator.GetInstance().Goto(nextSceneId, false);
            }else{
                // If the request fails, the screen fades back in and the reader stays in the
                // story.
                ContentFade.FadeIn();
            }
            yield break;
        }

        //Finish
        private void OnFinish(string code){
            // UI input stays off until SelectTargetProcess or OkProcess turns it back on.
            UICameraSet.EnableUI(false);
            StartCoroutine(FinishProcess(code));
        }
        /// <summary>
        /// Builds the result request and queues it on the loading view. The clear animation plays,
        /// then the queue is flushed, so the server call waits until the animation ends.
        /// </summary>
        private IEnumerator FinishProcess(string code){
            _resultModel = _storyInitializer.homeModel.CreateStoryResultModel();
            var choice = _novel.HeapValue("choicing_index_0");
            // A missing choice becomes -1 in the result.
            if(!choice.HasValue){
                choice = -1.0f;
            }
            _resultModel.choiceIndex = (int)choice.Value;
            // True only when the product is positive. Example: choiceNum 1 and choice_success 1
            // give true, and a zero in either gives false.
            _resultModel.choiceSusccess = 0 < _storyInitializer.episode.choiceNum * (int)_novel.HeapValue("choice_success").Value ? true : false;
            _resultModel.episodeSessionId = _storyInitializer.sessionId;
            _resultModel.cgNames = _novel.cgNameList.ToArray();
            SingletonBehaviour<LoadingView>.instance.RequestModel(_resultModel);
            bool anim_complete = false;
            string romance = string.Empty;
            // Romance stories use the wide prefab variant, for example
            // "Prefabs/Novel/EpisodeClear_Wide".
            if(_novel.isRomance){
                romance = "_Wide";
            }
            GameObject clear_prefab;
            // The last episode of a chapter uses the ChapterClear prefab instead of EpisodeClear.
            if(!_storyInitializer.isLastEpisodeOfChapter){
                clear_prefab = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Novel/EpisodeClear" + romance));
            }else{
                clear_prefab = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Novel/ChapterClear" + romance));
            }
            clear_prefab.transform.ResetTo(this);
            TaskSequencer ts = new TaskSequencer();
            // Both clear prefabs are watched for the "EpisodeClear" animator state. Its callback
            // releases the wait loop below.
            ts.Append(new AnimatorObserver(clear_prefab.GetComponent<Animator>(),"EpisodeClear",()=>{
                anim_complete = true;
            }));
            ts.Run();
            while(!anim_complete){
                yield return null;
            }
            GameObject.Destroy(clear_prefab);
            yield return StartCoroutine(SingletonBehaviour<LoadingView>.instance.Flush());
            _resultModel.choiceIndex = (int)choice.Value;
            // If the result request fails, the layout returns to portrait and the scene goes Home,
            // skipping the dialogs.
            if(!_resultModel.IsSuccess()){
                SingletonBehaviour<UIResolution>.instance.SetPortrait();
                SceneId next = new SceneId(SceneMediator.GetInstance().currentSceneId.Parent.path + "/Home");
                SceneMediator.GetInstance().Goto(next);
                yield break;
            }
            // The like count starts at the server's current value, and OnLike may raise it.
            _like = _resultModel.currentLike;
            _mapInitializer = new MapInitializer();
            _mapInitializer.eventId = _storyInitializer.eventId;
            _mapInitializer.eventType = _storyInitializer.eventType;
            _mapInitializer.routeCharacterId = _storyInitializer.routeCharaId;
            _mapInitializer.chapterNo = _storyInitializer.chapter.chapterNo;
            // The unlock id arrays are copied into lists for the episode map.
            _mapInitializer.unlockChapterId = new List<int>(_resultModel.unlockChapterId);
            _mapInitializer.unlockEpisodeId = new List<int>(_resultModel.unlockEpisodeId);
            _mapInitializer.unlockMiniEpisodeId = new List<int>(_resultModel.unlockMiniEpisodeId);
            _mapInitializer.unlockLastEpisodeId = new List<int>(_resultModel.unlockLastEpisodeId);
            // A finish code containing "first_select_target" leads to character selection instead
            // of the result and like dialogs.
            if(code.Contains("first_select_target")){
                StartCoroutine(SelectTargetProcess());
                yield break;
            }
            // When the route's loveMax is 0, the result dialog is skipped and the like dialog
            // opens directly.
            if(0 == _storyInitializer.homeModel.route[_storyInitializer.routeCharaId].loveMax){
                OnResultOk();
                yield break;
            }
            Dialog dialog = Singleton<DialogStack>.instance.Push(DialogContentType.StoryResult);
            ((StoryResultDialogContent)dialog.content).Init(_resultModel,_storyInitializer.episode);
            dialog.OnConfirmPop();
            dialog.OnConfirmEvent(()=>{
                // The confirm handler is cleared before continuing, so this callback cannot start
                // OnResultOk a second time.
                dialog.onConfirm = null;
                OnResultOk();
            });
        }

        private IEnumerator SelectTargetProcess(){
            // After the fade-out, the read position is saved one tap before the current tap. The
            // save request runs without being awaited, and the story is then replaced by the
            // selection view.
            ContentFade.FadeOut();
            while(!ContentFade.FadeCompleted()){
                yield return null;
            }
            StorySuspendModel resume_model = new StorySuspendModel();
            resume_model.episodeSessionId = _storyInitializer.sessionId;
            resume_model.taps = _novel.read.tap - 1;
            resume_model.choiceIndexs = new int[0];
            StartCoroutine(resume_model.Build());
            Destroy(_novel.gameObject);
            GameObject go = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Novel/SelectTarget"));
            go.transform.ResetTo(gameObject);
            Dictionary<string,CharacterModel> dic = new Dictionary<string, CharacterModel>();
            foreach(CharacterModel chara in GameInstance.instance.masterModel.character.Values){
                // Only characters whose type is 3 are offered, keyed by charaId.
                if(3 == chara.type){
                    dic.Add(chara.charaId,chara);
                }
            }
            go.GetComponent<SelectTargetView>().Init(dic,OnSelectTarget);
            ContentFade.FadeIn();
            while(!ContentFade.FadeCompleted()){
                yield return null;
            }
            // Re-enables the input that OnFinish disabled, so the selection view can be used.
            UICameraSet.EnableUI(true);
            yield break;
        }
        private void OnSelectTarget(string chara_id){
            StartCoroutine(OnSelectTargetProcess(chara_id));
        }
        private IEnumerator OnSelectTargetProcess(string chara_id){
            // Sends the like count first and then the chosen character, waiting for each request
            // in turn. The cached home model is then cleared and the scene goes Home.
            UICameraSet.EnableUI(false);
            StoryUpdateLikeModel like_model = _storyInitializer.homeModel.CreateStoryUpdateLikeModel();
            SingletonBehaviour<UIResolution>.instance.SetPortrait();
            like_model.currentLike = _like;
            like_model.episodeSessionId = _storyInitializer.sessionId;
            yield return StartCoroutine(like_model.Build());
            CharacterSelectModel select_model = _storyInitializer.homeModel.CreateCharacterSelectModel();
            // The selected id string is parsed to int for the request.
            select_model.charaId = int.Parse(chara_id);
            yield return StartCoroutine(select_model.Build());
            UICameraSet.EnableUI(true);
            GameInstance.instance.SetHomeModel(null);
            ContentFade.FadeOut();
            SceneId nextSceneId = new SceneId(SceneMediator.GetInstance().currentSceneId.Parent.path + "/Home");
            SceneMediator.GetInstance().Goto(nextSceneId, false);
            yield break;
        }
        private void OnResultOk(){
            // OnLike is called on each like-button press, and confirming continues to OnLikeOk.
            Dialog dialog = Singleton<DialogStack>.instance.Push(DialogContentType.StoryUpdateLileDialogContent);
            ((StoryUpdateLikeDialogContent)dialog.content).Init(_resultModel,OnLike);
            dialog.OnConfirmPop();
            dialog.OnConfirmEvent(()=>{
                dialog.onConfirm = null;
                OnLikeOk();
            });
        }
        private void OnLike(UnityEngine.Object button){
            // Example: with currentLike 3 and maxLike 5, four presses stop at 5.
            if(_like < _resultModel.maxLike){
                ++_like;
            }
        }
        private void OnLikeOk(){
            // The review prompt appears only at maximum like, with a target character set to
            // something other than "0", and when no earlier request has been recorded. Storing the
            // time on the next line keeps it from showing again.
            if(_like == _resultModel.maxLike
                && !string.IsNullOrEmpty(UserDataManager.instance.userModel.targetCharaId)
                && "0" != UserDataManager.instance.userModel.targetCharaId
                && string.IsNullOrEmpty(UserDataManager.instance.ReviewRequest)
            ){
                UserDataManager.instance.ReviewRequest = System.DateTime.Now.ToString();
                Singleton<DialogStack>.instance.Push("Review")
                    .OnConfirmEvent(delegate(object sender, EventData e) {
                        // Both review buttons end in OkProcess. Confirm also opens the store page
                        // for this application id first.
                        Application.OpenURL("market://details?id=" + Constants.applicationId);
                        StartCoroutine(OkProcess());
                    })
                    .OnCancelEvent(delegate(object sender, EventData e) {
                        StartCoroutine(OkProcess());
                    })
                    .OnConfirmPop()
                    .OnCancelPop()
                ;
                return;
            }
            StartCoroutine(OkProcess());
        }
        private IEnumerator OkProcess(){
            // The final like count is sent during the fade-out, and then the home data matching
            // the story's event type is refreshed.
            ContentFade.FadeOut();
            SingletonBehaviour<FooterView>.instance.Hide();
            StoryUpdateLikeModel unlade_like_model = _storyInitializer.homeModel.CreateStoryUpdateLikeModel();
            unlade_like_model.currentLike = _like;
            unlade_like_model.episodeSessionId = _storyInitializer.sessionId;
            yield return StartCoroutine(unlade_like_model.Build());
            // An empty event type reloads the normal home model, and "single" reloads the
            // single-event model with the type and id. Other event types refresh neither.
            if (string.IsNullOrEmpty(_storyInitializer.eventType)) {
                HomeIndexModel home_model = new HomeIndexModel();
                SingletonBehaviour<LoadingView>.instance.RequestModel(home_model);
                yield return StartCoroutine(SingletonBehaviour<LoadingView>.instance.Flush());
                GameInstance.instance.SetHomeModel(home_model);
            }else if("single" == _storyInitializer.eventType){
                SingleEventIndexModel event_home_model = new SingleEventIndexModel();
                event_home_model.SetParameters(new string[2]{_storyInitializer.eventType,_storyInitializer.eventId.ToString()});
                SingletonBehaviour<LoadingView>.instance.RequestModel(event_home_model);
                yield return StartCoroutine(SingletonBehaviour<LoadingView>.instance.Flush());
                GameInstance.instance.SetEventModel(event_home_model);
            }
            while(!ContentFade.FadeCompleted()){
                yield return null;
            }
            // The interpreter is destroyed only after the fade has completed, and the layout goes
            // back to portrait.
            Destroy(_novel.gameObject);
            SingletonBehaviour<UIResolution>.instance.SetPortrait();
            // If the like update fails, the scene goes Home instead of the map.
            if(!unlade_like_model.IsSuccess()){
                SingletonBehaviour<UIResolution>.instance.SetPortrait();
                SceneId next = new SceneId(SceneMediator.GetInstance().currentSceneId.Parent.path + "/Home");
                SceneMediator.GetInstance().Goto(next);
                yield break;
            }
            // The chapter appeal plays only when a chapter was unlocked, the current chapter type
            // is not "prologue", and gitai is off.
            if(null != _resultModel.unlockChapterId && 0 < _resultModel.unlockChapterId.Length
                && "prologue" != _storyInitializer.chapter.type
                && !UserDataManager.instance.gitai
            ){
                yield return StartCoroutine(NexChaptertAppealTransition());
            }
            UICameraSet.EnableUI(true);
            // The episode map lives under the ChapterMap scene beside the current one. It receives
            // the unlock lists in _mapInitializer.
            SceneId nextSceneId = new SceneId(SceneMediator.GetInstance().currentSceneId.Parent.path + "/ChapterMap/EpisodeMap");
            nextSceneId.query.SetExtraObject(_mapInitializer);
            SceneMediator.GetInstance().Goto(nextSceneId, false);
        }

        /// <summary>
        /// Plays a promotion for the first unlocked chapter. The chapter comes from the master
        /// table, or from the event's own table when an event type is set.
        /// </summary>
        private IEnumerator NexChaptertAppealTransition(){
            ChapterModel chapter;
            if(string.IsNullOrEmpty(_storyInitializer.eventType)){
                chapter = GameInstance.instance.masterModel.chapter[_resultModel.unlockChapterId[0].ToString()];
            }else{
                chapter = GameInstance.instance.masterModel.eventInfo[_storyInitializer.eventType].chapter[_resultModel.unlockChapterId[0].ToString()];
            }
            // The appeal is skipped unless both appeal texts are present.
            if(string.IsNullOrEmpty(chapter.appealText1)
                || string.IsNullOrEmpty(chapter.appealText2)
            ){
                yield break;
            }
            string filename = chapter.appealFilename(_storyInitializer.eventType,_storyInitializer.eventId.ToString());
            object asset = null;
            // The fetch callback fills asset, and the loop below polls every frame until it
            // arrives.
            IAssetLoadState state = GameInstance.instance.assetPool.Fetch(filename,(obj)=>{
                asset = obj.asset;
            });
            while(asset == null){
                yield return null;
            }
            // The prefab name uses the chapter character's id padded to two digits. Example: "7"
            // becomes "ChapterAppeal_07".
            GameObject src = Resources.Load<GameObject>("Prefabs/Novel/ChapterAppeal_" + int.Parse(chapter.charaMaster().charaId).ToString("00"));
            ChapterAppealView appeal = GameObject.Instantiate<GameObject>(src).GetComponent<ChapterAppealView>();
            appeal.transform.ResetTo(gameObject);
            Texture tex = asset as Texture;
            // The appeal shows the standing figure of character "1" together with the chapter's
            // target character.
            CharacterModel chika = GameInstance.instance.masterModel.character["1"];
            CharacterModel target = chapter.charaMaster();
            GameObject chika_stand = GameObject.Instantiate<GameObject>(GameInstance.instance.assetPool.Fetch(chika.StandAssetName()).asset as GameObject);
            GameObject target_stand = GameObject.Instantiate<GameObject>(GameInstance.instance.assetPool.Fetch(target.StandAssetName()).asset as GameObject);
            appeal.Init(chapter.title,tex,chika_stand,target_stand,chapter.appealText1,chapter.appealText2);
            ContentFade.FadeIn();
            bool finished = false;
            TaskSequencer ts = new TaskSequencer();
            // The wait loop ends when the "ChapterAppeal" animator state reports completion.
            ts.Append(new AnimatorObserver(appeal.anim,"ChapterAppeal",()=>{
                finished = true;
            }));
            ts.Run();
            while(!finished){
                yield return null;
            }
            ContentFade.FadeOut();
            while(! ContentFade.FadeCompleted()){
                yield return null;
            }
            // The appeal texture is released from the asset pool only after the fade-out has
            // completed.
            GameInstance.instance.assetPool.Unload(filename);
        }
    }
}
