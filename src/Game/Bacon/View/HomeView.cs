/*
 * Drives the home screen: it wires the menu buttons to scene changes and dialogs, fetches home
 * data when it is missing, and animates the screen in and out around scene transitions. The
 * SceneObject hooks are called in order: OnLoad snaps every button and character to its hidden
 * pose, OnInit fills the labels and plays the entry animation, and OnGoto plays the exit
 * animation. Awake, Start and Update handle input wiring, the stamina countdown and reloading
 * after a long pause. GameInstance.homeModel is the shared state read by the labels, the shop
 * alert, the promotions and the event roll. The present count and shop alert refresh through
 * UpdateView, which runs from OnInit and from the gitai listener.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SceneSuite;
using Engine.Common;
using Engine.Platform.Unity;
using Engine.Platform.Unity.NGUI;
using Engine.Platform.Unity.NGUI.Dialog;
using Game.Bacon;
using Game.Bacon.View.ChibiCharacter;
using DG.Tweening;
using Engine.Sound;
using Game.Bacon.Sound;
using Game.Bacon.Puzzle.Model;
using Game.Bacon.Puzzle.Common;
using Game.Model;
using Game.Bacon.Type;
using Game.Bacon.View.Information;
using Game.Bacon.View.Home;
using Game.Manager;
using Prime31;

namespace Game.Bacon.View
{
    public class HomeView : SceneObject
    {
        #region Private members
        private const string GOOGLE_PURCHASE_PUBLIC_KEY = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

        private InteractionView _view;
        /// <summary>
        /// Realtime clock value recorded when the app pauses. OnApplicationPause compares against
        /// it on resume to decide whether home data is stale.
        /// </summary>
        private float _pauseTime;
        /// <summary>
        /// Item-pack state cached from PlayerPrefs for this visit. UpdateStoreCount fills it once,
        /// and OnGoto clears it so the next visit reads PlayerPrefs again.
        /// </summary>
        private ItemPackTrackerModel _savedItemPackState;
        #endregion

        [SerializeField] private ChibiCharacterController chikaContainer;
        [SerializeField] private ChibiCharacterController targetContainer;
        [SerializeField] private InteractionView storyButton;
        [SerializeField] private GameObject workButton;
        [SerializeField] private InteractionView extraButton;
        [SerializeField] private InteractionView eventButton;
        [SerializeField] private GameObject newsButton;
        [SerializeField] private GameObject presentButton;
        [SerializeField] private AlertButton shopButton;
        [SerializeField] private EventRollView eventRoll;

        [SerializeField] private UILabel currentTargetLabel;
        [SerializeField] private UILabel currentChapterLabel;
        [SerializeField] private UILabel currentEpisodeLabel;
        [SerializeField] private UILabel staminaRecoveryLabel;
        [SerializeField] private UILabel presentCountLabel;

        #region Unity lifecycle
        void Awake()
        {
            // The serialized InteractionView is used if one is set. Otherwise the component on
            // this object is used. The alpha is zeroed so nothing shows before OnLoad has moved
            // every element to its hidden pose.
            if (_view == null)
            {
                _view = GetComponent<InteractionView>();
            }
            _view.alpha = 0.0f;

            //ベーコンを連れて行く場合
            storyButton.tappedAction += delegate (UnityEngine.Object obj)
            {
                // With no story in progress this goes straight to the ChapterMap scene with a
                // MapInitializer. Otherwise the player picks between resuming and the map. Every
                // scene id here is a sibling built from the parent path of the current scene.
                if (!GameInstance.instance.homeModel.reading)
                {
                    Engine.Common.Singleton<AudioManagerHolder>.instance.audioManager.PlaySE(SE.OK.alias());
                    SceneId sceneId = new SceneId(SceneMediator.GetInstance().currentSceneId.Parent.path + "/ChapterMap");
                    sceneId.query.SetExtraObject(new Bacon.Map.MapInitializer());
                    SceneMediator.GetInstance().Goto(sceneId);
                }
                else
                {
                    Engine.Common.Singleton<DialogStack>.instance
                        .Push("StoryResumption")
                        .OnConfirmPop()
                        .OnCancelPop()
                        .OnConfirmEvent(() =>
                        {
                            // Confirm resumes the story in progress. Cancel opens the ChapterMap
                            // without a MapInitializer, unlike the direct path above.
                            ModelHelper.ResumeStory(this, GameInstance.instance.homeModel);
                        })
                        .OnCancelEvent(() =>
                        {
                            Engine.Common.Singleton<AudioManagerHolder>.instance.audioManager.PlaySE(SE.OK.alias());
                            SceneId sceneId = new SceneId(SceneMediator.GetInstance().currentSceneId.Parent.path + "/ChapterMap");
                            SceneMediator.GetInstance().Goto(sceneId);
                        });
                }
            };

            extraButton.tappedAction += delegate (UnityEngine.Object obj)
            {
                Engine.Common.Singleton<AudioManagerHolder>.instance.audioManager.PlaySE(SE.OK.alias());

                //エクストラ
                SceneId sceneId = new SceneId(SceneMediator.GetInstance().currentSceneId.Parent.path + "/Extra");
                SceneMediator.GetInstance().Goto(sceneId);
            };

            eventButton.tappedAction += delegate (UnityEngine.Object obj)
            {
                // Opens the EventList dialog in place without leaving the scene. Unlike the other
                // buttons, it plays no sound effect.
                Engine.Common.Singleton<DialogStack>.instance
                    .Push("EventList")
                    .OnConfirmPop();
            };

            shopButton.tappedAction += delegate (UnityEngine.Object obj)
            {
                Engine.Common.Singleton<AudioManagerHolder>.instance.audioManager.PlaySE(SE.OK.alias());
                SceneId sceneId = new SceneId(SceneMediator.GetInstance().currentSceneId.Parent.path + "/ItemShop");
                SceneMediator.GetInstance().Goto(sceneId);
            };

            workButton.GetComponent<InteractionView>().tappedAction += delegate (UnityEngine.Object obj)
            {
                Engine.Common.Singleton<AudioManagerHolder>.instance.audioManager.PlaySE(SE.OK.alias());
                SceneId sceneId = new SceneId(SceneMediator.GetInstance().currentSceneId.Parent.path + "/WorkTop");
                SceneMediator.GetInstance().Goto(sceneId);
            };

            // Runs once per Awake, after the button wiring, so that purchase setup starts whenever
            // the home view is created.
            LoadPaymentEventListener();
        }

        void Start()
        {
            // Paired with the removal in OnDestroy, so a destroyed view is not called back by
            // UserDataManager.
            UserDataManager.instance.gitaiListener += OnGitai;
        }

        void Update()
        {
           
           // Formats the seconds until the next stamina point as mm:ss on every frame. For
           // example, 125 seconds gives 125/60 = 2 and 125%60 = 5, which shows "02:05". At max
           // stamina the label reads FULL instead.
           if(UserDataManager.instance.userModel.currentStamina < UserDataManager.instance.userModel.maxStamina)
            {
                staminaRecoveryLabel.text = (UserDataManager.instance.userModel.timeTillStaminaUpdate / 60).ToString("00") + ":" + (UserDataManager.instance.userModel.timeTillStaminaUpdate % 60).ToString("00");
            }
            else
            {
                staminaRecoveryLabel.text = "FULL";
            }
        }

        void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                // Only the pause moment is stored. On resume, the elapsed realtime is compared
                // with Constants.resumeUpdateTime, and a longer gap refetches the home index.
                _pauseTime = Time.realtimeSinceStartup;
            }
            else
            {
                //スリープから復帰した時更新処理を行う
                if (Time.realtimeSinceStartup - _pauseTime > Constants.resumeUpdateTime)
                {
                    StartCoroutine(LoadHomeIndex());
                }
            }
        }

        void OnDestroy(){
            // Undoes the subscription made in Start.
            UserDataManager.instance.gitaiListener -= OnGitai;
        }
        #endregion

        #region SceneObject overrides
        public override IEnumerator OnPreLoad()
        {
            yield break;
        }

        public override IEnumerator OnLoad()
        {
            // Snaps every animated element to its starting pose with zero-duration tweens. The
            // side buttons sit at x=370, the menu buttons at scale zero, and the characters at
            // zero X scale. ShowTransition animates from these values, so this must run before
            // OnInit.
            newsButton.transform.DOLocalMoveX(370, 0.0f);
            presentButton.transform.DOLocalMoveX(370, 0.0f);
            storyButton.transform.DOScale(Vector3.zero, 0.0f);
            workButton.transform.DOScale(Vector3.zero, 0.0f);
            extraButton.transform.DOScale(Vector3.zero, 0.0f);
            eventButton.transform.DOScale(Vector3.zero, 0.0f);
            shopButton.transform.DOScale(Vector3.zero, 0.0f);
            chikaContainer.transform.DOScaleX(0.0F, 0.0f);
            targetContainer.transform.DOScaleX(0.0F, 0.0f);

            // Makes the view visible only after the elements are hidden, which reverses the zero
            // alpha set in Awake.
            _view.alpha = 1.0f;

            Engine.Common.Singleton<AudioManagerHolder>.instance.audioManager.PlayBGM(BGM.Home.alias(), 0.25f);
            yield break;
        }

        public override IEnumerator OnInit()
        {
            SingletonBehaviour<BackgroundView>.instance.Show();
            SingletonBehaviour<BackgroundView>.instance.ShowOverlayHome();
            SingletonBehaviour<FooterView>.instance.Hide();
            SingletonBehaviour<HeaderView>.instance.Hide();
            SingletonBehaviour<FooterView>.instance.NormalMode();
            SingletonBehaviour<FooterView>.instance.HideHome();
            SingletonBehaviour<FooterView>.instance.HidePrevious();

            // Waits for any running content fade to finish before touching home data or showing
            // the header and footer.
            while (!ContentFade.FadeCompleted())
            {
                yield return null;
            }
            // Home data is fetched here only when no earlier scene has loaded it. On resume,
            // OnApplicationPause refetches it instead.
            if (GameInstance.instance.homeModel == null)
            {
                yield return StartCoroutine(LoadHomeIndex());
            }

            // When a target character is set and the home meta reports status code 10100, the code
            // is rewritten to 10000 and the scene moves to LoginBonus. The rest of the setup is
            // skipped.
            if ("0" != GameInstance.instance.homeModel.targetCharacter && 10100 == GameInstance.instance.homeModel.GetMeta().statusCode)
            {
                var meta = GameInstance.instance.homeModel.GetMeta();
                meta.statusCode = 10000;
                SceneMediator.GetInstance().Goto(new SceneId(sceneId.Parent.path + "/LoginBonus"));
                yield break;
            }

            //開始演出を行った後に表示
            SingletonBehaviour<FooterView>.instance.Show();
            SingletonBehaviour<HeaderView>.instance.Show();

            ContentFade.FadeIn();

            // The target is looked up before the unaffiliated check. The else branch below uses it
            // only when a target character is set.
            MasterModel.CharacterModel target = GameInstance.instance.masterModel.character[GameInstance.instance.homeModel.targetCharacter];

            // 未所属の場合の表示
            if ("0" == GameInstance.instance.homeModel.targetCharacter)
            {
                // With no target character ("0"), every menu except the story button is hidden,
                // along with the event roll, the present button and the target character.
                workButton.gameObject.SetActive(false);
                extraButton.gameObject.SetActive(false);
                newsButton.gameObject.SetActive(false);
                eventButton.gameObject.SetActive(false);
                eventRoll.gameObject.SetActive(false);
                presentButton.gameObject.SetActive(false);
                targetContainer.gameObject.SetActive(false);
                shopButton.gameObject.SetActive(false);
            }
            else
            {
                targetContainer.Init(target.charaId.ToString(), CharacterType.Target);
                ChibiTheaterModel targetTheater = ChibiTheaterManager.instance.GetChibiTheater(target.charaId.ToString());
                ChibiActionModel targetAction = targetTheater.GetHomeAction();
                targetContainer.Play(targetAction.motion);
            }

            // The three labels describe homeModel.current. Chapter text is built from both the
            // chapter and its episode master.
            currentTargetLabel.text = GameInstance.instance.homeModel.current.episodeMaster().charaMaster().FullNameEn();
            currentChapterLabel.text = GameInstance.instance.homeModel.current.chapterMaster().IndexText(GameInstance.instance.homeModel.current.episodeMaster());
            currentEpisodeLabel.text = GameInstance.instance.homeModel.current.episodeMaster().IndexText();

            // Paired with the removal in OnGoto, so present updates only reach this view while it
            // is on screen. The immediate call shows the current count without waiting for an
            // update.
            UserDataManager.instance.presentUpdateListener += UpdatePresentCount;
            UpdatePresentCount();

            // The hero character always uses character id "1", whatever the target is. Its home
            // motion comes from that id's chibi theater.
            string charaId = "1";
            chikaContainer.Init(charaId, CharacterType.Hero);
            ChibiTheaterModel ChikaTheater = ChibiTheaterManager.instance.GetChibiTheater(charaId);
            ChibiActionModel ChikaAction = ChikaTheater.GetHomeAction();
            chikaContainer.Play(ChikaAction.motion);

            // The event roll is initialised only when it is still active. In the unaffiliated case
            // above it was deactivated, so it is skipped.
            if (eventRoll.gameObject.activeSelf)
            {
                eventRoll.Init(GameInstance.instance.homeModel.eventInfo);
            }

            ContentFade.FadeIn();

            // The entry animation and promotions start only after the fade-in completes.
            while (!ContentFade.FadeCompleted())
            {
                yield return null;
            }

            // ShowTransition and Promotion run as separate coroutines and are not awaited, so
            // OnInit returns while they are still playing.
            StartCoroutine(ShowTransition());
            StartCoroutine(Promotion());

            UpdateView();

            yield break;
        }

        public override IEnumerator OnGoto()
        {
            // Unsubscribes before leaving so present updates stop reaching this scene. Clearing
            // the cached pack state makes the next UpdateStoreCount reload it from PlayerPrefs.
            UserDataManager.instance.presentUpdateListener -= UpdatePresentCount;
            _savedItemPackState = null; // Clear it out for next time!

            // 現在位置への移動の場合のみトランジションを行う
            if (SceneMediator.GetInstance().destinedSceneId.path.Contains("Event") || SceneMediator.GetInstance().destinedSceneId.path.Contains("Chapter"))
            {
                // Destinations whose path contains "Event" or "Chapter" get the staggered hide
                // animation. Every other destination gets a plain content fade. Both branches wait
                // 0.4 seconds before the scene change continues.
                StartCoroutine(HideTransition());
                yield return new WaitForSeconds(0.4f);
            }
            else
            {
                ContentFade.FadeOut();
                yield return new WaitForSeconds(0.4f);
            }
        }

        public override IEnumerator OnUnLoad()
        {
            yield break;
        }
        #endregion

        #region Private methods
        private IEnumerator LoadHomeIndex()
        {
            // Requests the home index through the shared LoadingView. Flush is awaited, so the
            // model is stored on GameInstance only after the request has completed.
            HomeIndexModel model = new HomeIndexModel();
            SingletonBehaviour<LoadingView>.instance.RequestModel(model);
            yield return StartCoroutine(SingletonBehaviour<LoadingView>.instance.Flush());

            GameInstance.instance.SetHomeModel(model);
        }

        /// <summary>
        /// Gitai listener callback registered in Start. It ignores the flag and refreshes the shop
        /// alert and present count.
        /// </summary>
        public void OnGitai(bool gitai){
            UpdateView();
        }

        private IEnumerator ShowTransition()
        {
            // Three TaskSequencers run side by side. Within each one, tasks start 0.1 seconds
            // apart. The side buttons slide from 370 to 270, the menu buttons grow from zero with
            // an OutBack ease, and the characters widen.
            TaskSequencer ts1 = new TaskSequencer();
            ts1.Append(delegate
            {
                newsButton.transform.DOLocalMoveX(270, 0.25f);
            });
            ts1.Append(new DelayObserver(0.1f));
            ts1.Append(delegate
            {
                presentButton.transform.DOLocalMoveX(270, 0.25f);
            });
            ts1.Run();

            TaskSequencer ts2 = new TaskSequencer();
            ts2.Append(delegate
            {
                storyButton.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack);
            });
            ts2.Append(new DelayObserver(0.1f));
            ts2.Append(delegate
            {
                workButton.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack);
            });
            ts2.Append(new DelayObserver(0.1f));
            ts2.Append(delegate
            {
                eventButton.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack);
            });
            ts2.Append(new DelayObserver(0.1f));
            ts2.Append(delegate
            {
                shopButton.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack);
            });
            ts2.Append(new DelayObserver(0.1f));
            ts2.Append(delegate
            {
                extraButton.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack);
            });
            ts2.Run();

            TaskSequencer ts3 = new TaskSequencer();
            ts3.Append(delegate
            {
                // The hero's X scale goes to -0.75, which mirrors it horizontally, while the
                // target goes to +0.75. The two characters therefore face each other.
                chikaContainer.transform.DOScaleX(-0.75F, 0.25f).SetEase(Ease.OutExpo);
            });
            ts3.Append(new DelayObserver(0.1f));
            ts3.Append(delegate
            {
                targetContainer.transform.DOScaleX(0.75F, 0.25f).SetEase(Ease.OutExpo);
            });
            ts3.Run();

            yield break;
        }

        private IEnumerator HideTransition()
        {
            // Reverses the entry animation. The side buttons slide out to 390, the menu buttons
            // shrink with an InBack ease, and the characters collapse to zero width. The 0.4
            // second wait in OnGoto covers this sequence.
            TaskSequencer ts1 = new TaskSequencer();
            ts1.Append(delegate
            {
                newsButton.transform.DOLocalMoveX(390, 0.25f);
            });
            ts1.Append(new DelayObserver(0.1f));
            ts1.Append(delegate
            {
                presentButton.transform.DOLocalMoveX(390, 0.25f);
            });
            ts1.Run();

            TaskSequencer ts2 = new TaskSequencer();
            ts2.Append(delegate
            {
                storyButton.transform.DOScale(Vector3.zero, 0.25f).SetEase(Ease.InBack);
            });
            ts2.Append(new DelayObserver(0.1f));
            ts2.Append(delegate
            {
                workButton.transform.DOScale(Vector3.zero, 0.25f).SetEase(Ease.InBack);
            });
            ts2.Append(new DelayObserver(0.1f));
            ts2.Append(delegate
            {
                eventButton.transform.DOScale(Vector3.zero, 0.25f).SetEase(Ease.InBack);
            });
            ts2.Append(new DelayObserver(0.1f));
            ts2.Append(delegate
            {
                extraButton.transform.DOScale(Vector3.zero, 0.25f).SetEase(Ease.InBack);
            });
            ts2.Run();

            TaskSequencer ts3 = new TaskSequencer();
            ts3.Append(delegate
            {
                chikaContainer.transform.DOScaleX(0.0F, 0.25f).SetEase(Ease.InExpo);
            });
            ts3.Append(new DelayObserver(0.1f));
            ts3.Append(delegate
            {
                targetContainer.transform.DOScaleX(0.0F, 0.25f).SetEase(Ease.InExpo);
            });
            ts3.Run();

            yield break;
        }


        private IEnumerator Promotion()
        {
            // Each promotion is marked read before its view is added, so each key is shown at most
            // once. The loop waits until a view reports isAdded before moving on, so promotions
            // appear one at a time.
            foreach (string subView in GameInstance.instance.homeModel.promotion.Keys)
            {
                DebugUtils.Log("RecommendModel Key: " + subView);
                if (UserDataManager.instance.IsPromotionRead(subView)) continue;
                UserDataManager.instance.SetPromotionRead(subView);
                Game.Model.HomeIndexModel.PromotionModel model = GameInstance.instance.homeModel.promotion[subView];
                Game.Bacon.View.Home.PromotionView view = SingletonBehaviour<PromotionManager>.instance.Add(model);

                while (!view.isAdded)
                {
                    yield return null;
                }
            }
        }

        public void UpdateStoreCount()
        {
            // The shop button is tappable only when at least one item pack can be bought. With
            // none, the alert is cleared as well.
            shopButton.userInteractionEnabled = (GameInstance.instance.homeModel.NumPurchasableItemPacks > 0);
            if (shopButton.userInteractionEnabled)
            {
                // The saved pack state is read from PlayerPrefs key "item_pack_dict" once per
                // visit. If the mapping yields null, an empty tracker is used.
                if (_savedItemPackState == null)
                {
                    UnityEngine.Debug.Log(PlayerPrefs.GetString("item_pack_dict", string.Empty));
                    _savedItemPackState = LitJson.JsonMapper.ToObject<ItemPackTrackerModel>(PlayerPrefs.GetString("item_pack_dict", string.Empty)) ?? new ItemPackTrackerModel();
                }
                else
                {
                    UnityEngine.Debug.Log("Loaded preexisting item pack state.");
                }
                UnityEngine.Debug.Log("Compare to: " + new ItemPackTrackerModel(GameInstance.instance.homeModel.availableItemPackIDs).ToJson());
                // Compares the saved pack state with the packs now available. The callback runs
                // before the coroutine's first yield, so showAlert is already set when
                // StartCoroutine returns.
                StartCoroutine(EvalBoolDictForNewEntries(_savedItemPackState, new ItemPackTrackerModel(GameInstance.instance.homeModel.availableItemPackIDs), delegate (bool x)
                {
                    shopButton.showAlert = x;
                }));
            }
            else
            {
                shopButton.showAlert = false;
            }
        }
        /// <summary>
        /// Check to see if there are new entries in the dictionary. Return the result in the Action.
        /// </summary>
        /// <returns>The bool dict for new entries.</returns>
        /// <param name="saved">Saved.</param>
        /// <param name="check">Check.</param>
        /// <param name="boolAction">Bool action.</param>
        public IEnumerator EvalBoolDictForNewEntries(ItemPackTrackerModel saved, ItemPackTrackerModel check, System.Action<bool> boolAction)
        {
            // The comparison runs only when a callback is given. The result is delivered through
            // the callback rather than through the enumerator.
            if (boolAction != null)
            {
                boolAction(ItemPackTrackerModel.AvailablePacksHaveChanged(saved, check));
            }
            yield return 0;
        }

        public void UpdatePresentCount()
        {
            // Zero hides the badge, and 99 or more shows "99+". For example, 150 gives "99+" and
            // 42 gives "42".
            int count = GameInstance.instance.presentCount;
            if (count == 0)
            {
                presentCountLabel.gameObject.SetActive(false);
            }
            else if (99 <= count)
            {
                presentCountLabel.gameObject.SetActive(true);
                presentCountLabel.text = "99+";
            }
            else
            {
                presentCountLabel.gameObject.SetActive(true);
                presentCountLabel.text = count.ToString();
            }
        }
        #endregion

        #region Public methods
        public void UpdateView()
        {
            // Refreshes the shop alert and the present badge.
            UpdateStoreCount();
            UpdatePresentCount();
        }
        /// <summary>
        /// タイトル画面にシーン遷移
        /// </summary>
        public void ShowTitle()
        {
            // The Title scene id is built as a sibling of this scene's path.
            SceneMediator.GetInstance().Goto(new SceneId(sceneId.Parent.path + "/Title"));
        }

        /// <summary>
        /// プレゼントダイアログを表示
        /// </summary>
        public void ShowPresentBox()
        {
            StartCoroutine(LoadPresent());
        }

        private IEnumerator LoadPresent()
        {
            // The present list is fetched through LoadingView. The result is written into user
            // data before the dialog opens, so the dialog shows the fetched presents.
            UserPresentIndexModel requestModel = new UserPresentIndexModel();
            SingletonBehaviour<LoadingView>.instance.RequestModel(requestModel);
            yield return StartCoroutine(SingletonBehaviour<LoadingView>.instance.Flush());

            // 常にユーザーデータに反映する
            UserDataManager.instance.UpdateUserPresentIndexModel(requestModel);
            // ダイアログ表示
            Engine.Common.Singleton<DialogStack>.instance
                .Push(DialogContentType.PresentBox)
                .OnConfirmPop();

        }

        /// <summary>
        /// お知らせダイアログを表示
        /// </summary>
        public void ShowInformation()
        {
            StartCoroutine(LoadInformation());
        }

        private IEnumerator LoadInformation()
        {
            // Follows the same steps as LoadPresent for information entries: fetch, store in user
            // data, then push the Information dialog.
            InformationIndexModel requestModel = new InformationIndexModel();
            SingletonBehaviour<LoadingView>.instance.RequestModel(requestModel);
            yield return StartCoroutine(SingletonBehaviour<LoadingView>.instance.Flush());

            // 常にユーザーデータに反映する
            UserDataManager.instance.UpdateInformationIndexModel(requestModel);
            // ダイアログ表示
            Engine.Common.Singleton<DialogStack>.instance
                .Push(DialogContentType.Information)
                .OnConfirmPop();
        }

        // パーチェスイベント購入通知
        private void LoadPaymentEventListener()
        {
            // キーセット
            GoogleIAB.init(GOOGLE_PURCHASE_PUBLIC_KEY);
            // ゲーム起動時に消費ステート以上の商品を消費する
            GoogleIAPEventListener listener = SingletonBehaviour<GoogleIAPEventListener>.instance;
            // Runs as a coroutine of this view.
            StartCoroutine(listener.CheckIfThereIsAnyUnconsumedProduct());
        }
        #endregion
    }
}
