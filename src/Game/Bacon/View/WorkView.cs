/*
 * Base class for the work screens. OnLoad reads the query of the scene being entered. When both
 * eventId and eventType are present, it loads the matching event home model and remembers the
 * event; otherwise it takes the global home model. Subclasses then rely on _homeModel and IsEvent,
 * and on GetNextSceneId, which forwards the event keys so the next work scene resolves the same
 * model. The other helpers queue voice assets or index API requests on the shared LoadingView and
 * wait for them.
 */
using Engine.Common;
using Engine.Platform.Unity;
using Game.Bacon.Puzzle.Common;
using Game.Bacon.Puzzle.Sound;
using Game.Manager;
using Game.Model;
using ModelSuite;
using SceneSuite;
using System.Collections;

namespace Game.Bacon.View
{
    /// <summary>
    /// ワーク画面
    /// </summary>
    public class WorkView : SceneObject
    {
        /// <summary> ホームモデル </summary>
        protected HomeIndexModel _homeModel = null;

        /// <summary> イベントID</summary>
        protected string _eventId = null;

        /// <summary> イベントタイプ</summary>
        protected string _eventType = null;

        /// <summary>
        /// 初期化
        /// </summary>
        protected virtual void Start()
        {
            // 何もしない
        }

        /// <summary>
        /// シーンロード実行
        /// </summary>
        public override IEnumerator OnLoad()
        {
            // Reads the destined scene rather than the current one, so the event keys must be on
            // the query given to Goto.
            SceneId targetScene = SceneMediator.GetInstance().destinedSceneId;
            var query = targetScene.query.keyValues;

            // イベント情報を保存しておく
            if (query.ContainsKey("eventId") && query.ContainsKey("eventType"))
            {
                _eventId = targetScene.query.GetValue("eventId");
                _eventType = targetScene.query.GetValue("eventType");
                // Both keys are required, and eventId is parsed as an integer, so a non-numeric
                // value throws here.
                _homeModel = GameInstance.instance.eventModel(_eventType, int.Parse(_eventId));
            }
            else
            {
                // ホームモデルの取得
                _homeModel = GameInstance.instance.homeModel;
            }

            yield break;
        }

        /// <summary>
        /// シーン初期化実行
        /// </summary>
        public override IEnumerator OnInit()
        {
            yield break;
        }

        /// <summary>
        /// 次のシーン遷移実行
        /// </summary>
        public override IEnumerator OnGoto()
        {
            yield break;
        }

        /// <summary>
        /// シーンアンロード実行
        /// </summary>
        public override IEnumerator OnUnLoad()
        {
            yield break;
        }

        /// <summary>
        /// モデル初期化
        /// </summary>
        /// <param name="model"></param>
        protected IEnumerator Build(RESTModel model)
        {
            if (model == null)
            {
                yield break;
            }

            // Stepping the Build enumerator by hand passes each yielded value up to the caller's
            // coroutine; a null model ends at once.
            var ie = model.Build();
            while (ie.MoveNext())
            {
                yield return ie.Current;
            }
        }

        /// <summary>
        /// ボイス読み込み
        /// </summary>
        /// <returns></returns>
        protected IEnumerator LoadVoice(string[] voiceNames, bool flush = true)
        {
            // Every name is queued before any wait, so all voices load as one batch.
            for (int i = 0; i < voiceNames.Length; i++)
            {
                // ボイスを読み込む
                SingletonBehaviour<LoadingView>.instance.RequestAsset(voiceNames[i]);
            }

            // ボイス読み込み
            if (flush)
            {
                // Flush waits on the loader. The other branch polls HasLoading once a frame and
                // then calls Cleanup itself.
                yield return StartCoroutine(SingletonBehaviour<LoadingView>.instance.Flush());
            }
            else
            {
                // ローディングが終了するまで待つ
                while (SingletonBehaviour<LoadingView>.instance.HasLoading())
                {
                    yield return 0;
                }
                SingletonBehaviour<LoadingView>.instance.Cleanup();
            }

            // 失敗時
            if (!SingletonBehaviour<LoadingView>.instance.assetLoadSuccess)
            {
                // On a failed download the error is logged and VoiceManager is never asked to load
                // the voices; the caller gets no signal.
                UnityEngine.Debug.LogError("ファイルのダウンロードに失敗しました。");
                yield break;
            }

            // ボイスデータの読み込み
            yield return StartCoroutine(PuzzleManager<VoiceManager>.instance.LoadVoice(voiceNames));
        }

        /// <summary>
        /// ボイスの削除
        /// </summary>
        protected void UnLoadVoice()
        {
            // Voices are dropped by the home model's target character.
            PuzzleManager<VoiceManager>.instance.UnLoadVoice(_homeModel.targetCharacter);
        }

        /// <summary>
        /// イベント中かどうか
        /// </summary>
        /// <returns></returns>
        protected bool IsEvent()
        {
            // Event mode needs both values non-empty; either one null or empty counts as normal
            // mode.
            if (string.IsNullOrEmpty(_eventId) || string.IsNullOrEmpty(_eventType))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// ホームトップ更新
        /// </summary>
        /// <param name="onComplete"></param>
        protected IEnumerator UpdateHomeIndex(System.Action onComplete)
        {
            HomeIndexModel model = new HomeIndexModel();

            // ローディング表示
            SingletonBehaviour<LoadingView>.instance.RequestModel(model);
            yield return StartCoroutine(SingletonBehaviour<LoadingView>.instance.Flush());

            // ホーム画面のインデックスAPI取得
            if (model.IsSuccess())
            {
                // ゲームストアのモデル情報を更新する
                GameInstance.instance.SetHomeModel(model);
            }
            // onComplete runs whether or not the request succeeded; only a success replaces the
            // stored home model.
            if (onComplete != null)
            {
                onComplete();
            }
        }

        /// <summary>
        /// イベント情報の更新
        /// </summary>
        /// <param name="onComplete"></param>
        protected IEnumerator UpdateEventIndex(System.Action onComplete)
        {
            SingleEventIndexModel model = new SingleEventIndexModel();
            model.SetParameters(_eventType, _eventId);

            // ローディング表示
            SingletonBehaviour<LoadingView>.instance.RequestModel(model);
            yield return StartCoroutine(SingletonBehaviour<LoadingView>.instance.Flush());

            // イベント画面のインデックスAPI取得
            if (model.IsSuccess())
            {
                // ゲームストアのモデル情報を更新する
                GameInstance.instance.SetEventModel(model);
            }
            // Same pattern as UpdateHomeIndex, with the request keyed by the stored event type and
            // id.
            if (onComplete != null)
            {
                onComplete();
            }
        }

        /// <summary>
        /// シーンIDの取得
        /// </summary>
        /// <param name="path"></param>
        protected SceneId GetNextSceneId(string path)
        {
            // The target is a sibling of this scene, built from the parent's path plus the given
            // suffix.
            SceneId nextSceneId = new SceneId(sceneId.Parent.path + path);
            if (!string.IsNullOrEmpty(_eventId) && !string.IsNullOrEmpty(_eventType))
            {
                nextSceneId.query.keyValues.Add("eventId", _eventId);
                nextSceneId.query.keyValues.Add("eventType", _eventType);
            }
            return nextSceneId;
        }

        /// <summary>
        /// シーン遷移
        /// </summary>
        /// <param name="path"></param>
        protected void ShowScene(string path)
        {
            SceneId sceneId = GetNextSceneId(path);
            SceneMediator.GetInstance().Goto(sceneId);
        }

        /// <summary>
        /// ワークトップ表示
        /// </summary>
        protected void ShowWorkTop()
        {
            ShowScene("/WorkTop");
        }
    }
}
