/*
 * Singleton that moves the app between hierarchical scene ids, one level per step. Goto records
 * departure and destination, fires callbacks and starts the _GotoProcess coroutine. Each pass
 * takes one of three paths. It descends one segment toward the destination, creating or loading
 * that SceneObject and running its PreLoad and Load phases. It climbs one segment after unloading
 * the current scene. Or, once current equals destination, it runs Init and the completion
 * callbacks. An unfinished pass restarts itself through _StartGotoProcess. Leaving a top-level
 * scene hands off to an async Unity level load, during which isLock makes Goto and Stop ignore
 * calls.
 */
using SceneSuite.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace SceneSuite
{

    public class SceneMediator : MonoBehaviour
    {

        /// <summary>
        /// Gates only the Debug.LogWarning output of the WarningCanNotFind methods; Log ignores it.
        /// </summary>
        public static bool verbose = true;

        protected SceneObject _current;              	// 現在アクティブなシーンオブジェクト
        protected SceneId _currentSceneId;               // 現在処理中のシーンID
        protected SceneId _departedSceneId;              // 出発先のシーンID
        protected SceneId _destinedSceneId;              // 目的地のシーンID

        /// <summary>
        /// Cleared on arrival, on a missing SceneObject or by Stop; while it stays true, each
        /// finished pass of _GotoProcess starts the next one.
        /// </summary>
        protected bool _isProcessing;                       // 処理中ならtrueになる

        protected HistoryManager _histroy;                  // 履歴管理するクラスの参照情報

        [HideInInspector]
        public List<UnityAction> onProcessStart;		// 処理が開始した時のコールバック                       
        public List<UnityAction> onProcessStop;			// 処理をやめた時のコールバック                             
        public List<UnityAction> onProcessComplete;          // 処理が終了して、SceneObjectがActiveになった時                
        public List<UnityAction> onProcessChange;          // 処理中に呼び出されて目的地を変更した時                   

        /// <summary>
        /// Set only while an async level load runs; Goto and Stop return at once while it is set,
        /// and WarningCanNotFind clears it.
        /// </summary>
        private bool isLock;                              // ロックフラグ
        /// <summary>
        /// Asks the next pass to run the departed scene's Goto phase first, and that pass resets
        /// it; Goto sets it unless starting from root, or always when forced.
        /// </summary>
        private bool useGoto;                               // シーンの終了時の処理フラグ
        /// <summary>
        /// Counts the coroutine starts made by _StartGotoProcess; this class only increments it.
        /// </summary>
        private int processCount;                           // 処理カウント
        /// <summary>
        /// The coroutine most recently started for navigation, either a _GotoProcess pass or a
        /// level loader; Stop and _StartGotoProcess stop it through this reference.
        /// </summary>
        private IEnumerator _gotoProcess;

        /// <summary>
        /// Top-level scene whose unload is deferred during an additive prefetch; the next
        /// descending pass unloads it, switches the active level and clears it.
        /// </summary>
        private SceneObject unLoadStacScene;

        #region -----　ステップ

        /// <summary>
        /// Goto処理の内容
        /// </summary>
        /// <returns></returns>
        protected IEnumerator _GotoProcess()
        {
            // The departed scene's Goto phase runs once per navigation, at the start of the first
            // pass, before any level changes.
            if (useGoto)
            {
                useGoto = false;

                SceneObject departedScene = GetSceneObjectBySceneId(_departedSceneId);
                if (departedScene != null)
                {
                    IEnumerator gotoItr = departedScene._Goto();
                    while (gotoItr.MoveNext()) yield return gotoItr.Current;
                }
            }

            // Arrived: the current id equals the destination, so this pass finishes with Init and
            // the completion callbacks.
            if (_currentSceneId.Equals(_destinedSceneId))
            {
                // Gotoの呼び出しタイミングでセーブしてしまうと、
                // ロードしたはずのデータまでがセーブされてしまうので、
                // 到着後にセーブする
                if (_currentSceneId.Equals(_destinedSceneId))
                {
                    _histroy.SaveHistory();
                }

                SceneObject targetScene = GetSceneObjectBySceneId(_currentSceneId);

                //	OnInit
                TimeOutIterator ti = new TimeOutIterator(targetScene.timeOutInterval, targetScene._Init());
                while (ti.IsTimeOutAndMoveNext()) yield return ti.iterator.Current;

                // If the destination changed while Init ran, the pass stops here: _isProcessing
                // stays set and no completion callback fires.
                if (!targetScene.sceneId.Equals(_destinedSceneId))
                {
                    yield break;
                }

                // Indexed rather than foreach, so callbacks may remove themselves or others while
                // the list is walked.
                if (onProcessComplete != null && onProcessComplete.Count > 0)
                {
                    for (int i = 0; i < onProcessComplete.Count; i++)
                    {
                        UnityAction ss = onProcessComplete[i];
                        ss();
                        // Stops once a callback has shrunk the list so far that slot i no longer
                        // exists; the lookup below would otherwise throw.
                        if (onProcessComplete.Count <= i)
                        {
                            break;
                        }
                        // If the callback removed itself, the next entry has shifted into slot i,
                        // and stepping back keeps it from being skipped: with [A,B,C] and A
                        // removing itself, slot 0 holds B, i goes to -1, the loop's i++ returns it
                        // to 0 and B runs.
                        if (ss != onProcessComplete[i])
                        { i--; }
                    }
                }

                SceneMediator.Log("<OnProcessCompleted:" + _currentSceneId.path + ">");

                // A navigation ends normally only on this path; the restart check at the end then
                // sees false and no further pass starts.
                _isProcessing = false;

            }

            else if (_currentSceneId.Contains(_destinedSceneId))
            {
                // One segment deeper than the current id along the destination; from root, the
                // first segment. For example, current /Title with destination /Title/Menu/Option
                // gives /Title/Menu.
                SceneId nextSceneId;							// 次シーンのシーンIDを生成
                if (_currentSceneId.IsRoot()) nextSceneId = _destinedSceneId.Slice(0, 1);
                else nextSceneId = _destinedSceneId.Slice(0, _currentSceneId.length + 1);

                SceneObject targetScene = GetSceneObjectBySceneId(nextSceneId);			// シーンオブジェクト探索

                // A missing intermediate SceneObject aborts the navigation; WarningCanNotFind also
                // unlocks and calls Stop.
                if (targetScene == null)
                {
                    _isProcessing = false;
                    WarningCanNotFind(nextSceneId);
                    yield break;
                }

                // The current id advances before the object is built, so the save test and later
                // lookups use the new level.
                _currentSceneId = nextSceneId;

                //	シーンオブジェクトがPrefabSceneObjectなら生成、ResourceSceneObjectならロード
                if (targetScene.GetType() == typeof(PrefabSceneObject))
                {
                    PrefabSceneObject psObj = targetScene as PrefabSceneObject;
                    psObj.CreateGameObject();
                    // The lookup is repeated after one frame, so the phases below go to whatever
                    // is registered under this path by then rather than the object used for
                    // CreateGameObject.
                    yield return null;
                    targetScene = GetSceneObjectBySceneId(nextSceneId);
                }
                else if (targetScene is ResourceSceneObject)
                {
                    ResourceSceneObject rsObj = targetScene as ResourceSceneObject;
                    rsObj.LoadGameObject();
                    // Re-fetched after LoadGameObject for the same reason; its PreLoad phase then
                    // runs inside a TimeOutIterator built from the scene's timeOutInterval.
                    targetScene = GetSceneObjectBySceneId(nextSceneId);
                    var preTi = new TimeOutIterator(targetScene.timeOutInterval, targetScene._PreLoad());
                    while (preTi.IsTimeOutAndMoveNext()) yield return preTi.iterator.Current;
                }

                // セーブ
                if (_currentSceneId.Equals(_destinedSceneId))
                {
                    _histroy.SaveHistory();
                }

                //	古いシーンのアンロード
                if (unLoadStacScene != null)
                {
                    // Deferred unload from PrefetchScene: the old top-level scene unloads only
                    // after the new level's object is in place; SwitchLevel then shows the new
                    // top-level root and hides or destroys the old one.
                    var ti = new TimeOutIterator(unLoadStacScene.timeOutInterval, unLoadStacScene._UnLoad());
                    while (ti.IsTimeOutAndMoveNext()) yield return ti.iterator.Current;

                    SwitchLevel(unLoadStacScene, _currentSceneId.Slice(0, 1));

                    unLoadStacScene = null;
                }

                //	OnLoad
                {
                    // After Load the pass falls through to the restart check at the end, so the
                    // next pass descends again or finishes.
                    var ti = new TimeOutIterator(targetScene.timeOutInterval, targetScene._Load());
                    while (ti.IsTimeOutAndMoveNext()) yield return ti.iterator.Current;
                }
            }
            else
            {
                // The destination is not below the current id, so this pass unloads the current
                // level and climbs one segment.
                SceneObject previousScene = GetSceneObjectBySceneId(_currentSceneId);

                if (previousScene == null)
                {
                    WarningCanNotFind();
                    _isProcessing = false;
                    yield break;
                }
                //	OnUnLoad
                var ti = new TimeOutIterator(previousScene.timeOutInterval, previousScene._UnLoad());

                //	親階層が存在しない場合、
                if (_currentSceneId.length == 1)
                {
                    // Leaving a top-level scene drops the current id to root; the rest of the trip
                    // continues after a Unity level load.
                    _currentSceneId = new SceneId("/");
                    // Replace mode runs the old scene's Unload before LoadLevelAsync replaces the
                    // level; other modes keep the old scene until PrefetchScene's load finishes,
                    // and the descending pass unloads it through unLoadStacScene.
                    if (_destinedSceneId.loadLevelMode == LoadLevelMode.Replace)
                    {
                        while (ti.IsTimeOutAndMoveNext()) yield return ti.iterator.Current;
                        StartCoroutine(_gotoProcess = LoadLevelAsync(_destinedSceneId));
                    }
                    else
                    {
                        StartCoroutine(_gotoProcess = PrefetchScene(_destinedSceneId, previousScene));
                    }
                    // Both loaders restart _GotoProcess themselves once the new top-level
                    // SceneObject has registered.
                    yield break;
                }
                else
                {
                    // At a deeper level, a registered destination is loaded and preloaded before
                    // the current scene unloads.
                    SceneObject preloadScene = GetSceneObjectBySceneId(_destinedSceneId);
                    if (preloadScene != null)
                    {
                        if (preloadScene is ResourceSceneObject)
                        {
                            ResourceSceneObject rsObj = preloadScene as ResourceSceneObject;
                            rsObj.LoadGameObject();
                        }
                        var preTi = new TimeOutIterator(preloadScene.timeOutInterval, preloadScene._PreLoad());
                        while (preTi.IsTimeOutAndMoveNext()) yield return preTi.iterator.Current;
                    }

                    while (ti.IsTimeOutAndMoveNext()) yield return ti.iterator.Current;

                    // Drops the last segment, so /Title/Menu becomes /Title.
                    _currentSceneId = _currentSceneId.Slice(0, _currentSceneId.length - 1);

                    // Skipped if _isProcessing was cleared during the phases above, for example by
                    // Stop.
                    if (_isProcessing) _StartGotoProcess();
                    yield break;
                }
            }

            if (_isProcessing) _StartGotoProcess();
        }

        #endregion

        #region -----　API

        public SceneObject current { get { return _current; } }
        public SceneId currentSceneId { get { return _currentSceneId; } }
        public SceneId departedSceneId { get { return _departedSceneId; } }
        public SceneId destinedSceneId { get { return _destinedSceneId; } }

        public bool isProcessing { get { return _isProcessing; } }
        public HistoryManager histroy { get { return _histroy; } }

        // 遷移先を指定する
        public void Goto(SceneId sceneId, bool forced = false)
        {
            // 指定がnullならさっさとreturn
            if (sceneId == null) return;

            // ロック中か、強制移動ではなく、現在のシーンと同じ場合か、目的地の場合もさっさとreturn
            if (isLock || ((_currentSceneId.Equals(sceneId, true) && !forced) ||
                ((_destinedSceneId != null && _destinedSceneId.Equals(sceneId, true)) && !forced)))
            {
                // ・・・ただし、選択先と同じなら目的地を現在に合わせる
                if (_currentSceneId.Equals(sceneId, true))
                    _destinedSceneId = _currentSceneId;
                // Even when locked, a request for the current scene resets the destination to it,
                // so a pass already under way heads back instead of continuing.
                return;
            }

            // 指定がRootだったら、ファーストシーンに変える
            if (sceneId.IsRoot()) sceneId = firstSceneId;

            SceneMediator.Log("{\tGoto\t:\t" + _currentSceneId + " -> " + sceneId + "\t}");

            //	次に行くシーンを探す
            _departedSceneId = _currentSceneId;
            // Departure and destination are overwritten even mid-navigation; _GotoProcess reads
            // them on every pass, and that is how a running navigation is redirected.
            _destinedSceneId = sceneId;

            //	今いるシーンオブジェクトを探す
            SceneObject s = GetSceneObjectBySceneId(_currentSceneId);

            // 遷移先が決定したので、現在の状態を保存する
            _histroy.PrepearHistory();

            // Set when the current scene is in its Goto or Unload phase; the running coroutine is
            // then left alone and picks up the new destination on its next pass instead of being
            // restarted.
            bool useOtherFlow = false;

            //	処理中か調べる
            if (_isProcessing)
            {
                // スタックされている作業を中止できるフローか調べる
                if (s != null && (s.ProcessState == ProcessState.Goto
                    || s.ProcessState == ProcessState.Unload))
                    useOtherFlow = true;

                // 作業中に目的地が変更された時のコールバック
                if (onProcessChange != null && onProcessChange.Count > 0)
                {
                    foreach (UnityAction itr2 in onProcessChange) { itr2(); }
                }
            }

            // Set before onProcessStart fires, so start callbacks already see isProcessing true.
            _isProcessing = true;

            if (onProcessStart != null && onProcessStart.Count > 0)
            {
                foreach (UnityAction itr in onProcessStart) { itr(); }
            }

            if (useOtherFlow) { return; }
            // The departed scene's Goto phase is skipped when starting from root, unless forced.
            useGoto = !_currentSceneId.IsRoot() || forced;

            _StartGotoProcess();
        }

        private void _StartGotoProcess()
        {
            // The previous step is stopped before a fresh _GotoProcess iterator starts, so the
            // earlier step does not keep running beside the new one.
            if (_gotoProcess != null)
            { StopCoroutine(_gotoProcess); }
            _gotoProcess = _GotoProcess();
            processCount++;

            StartCoroutine(_gotoProcess);
        }

        // 処理を停止する
        public void Stop()
        {
            // Ignored during an async level load, so a load in progress cannot be cancelled here.
            if (isLock) return;

            // Resets the current SceneObject's phase if one is set, then cancels the running step
            // and fires onProcessStop.
            if (_current != null) _current.StopProcess();

            if (_gotoProcess != null) { StopCoroutine(_gotoProcess); }

            if (onProcessStop != null && onProcessStop.Count > 0)
            {
                foreach (UnityAction itr in onProcessStop)
                {
                    itr();
                }
            }

            _isProcessing = false;
        }

        // リフレッシュ
        public void Refresh()
        {
            // Forced, so Goto's same-scene guard is bypassed and useGoto is set: the current scene
            // runs its Goto phase, then Init and the completion callbacks again.
            Goto(_currentSceneId, true);
        }

        #endregion

        #region -----　非同期



        protected IEnumerator PrefetchScene(SceneId sceneId, SceneObject previousScene)
        {
            // Stored for the next descending pass, which unloads it once the new level is in
            // place.
            unLoadStacScene = previousScene;

            // Top-level segment used as the Unity level name: /Title/Menu splits into an empty
            // string, Title and Menu, giving Title.
            string sceneName = sceneId.path.Split('/')[1];

            // Already registered: no load is needed, so navigation continues at once.
            if (sceneMap.ContainsKey("/" + sceneName) && sceneMap["/" + sceneName] != null)
            {
                _StartGotoProcess();
                yield break;
            }

            if (GetSceneObjectBySceneId(sceneId.Slice(0, 1)) != null)
            {
                _StartGotoProcess();
                yield break;
            }

            // Locked until the new level's top-level SceneObject registers, so Goto and Stop are
            // ignored meanwhile.
            isLock = true;

            AsyncOperation async = Application.LoadLevelAdditiveAsync(sceneName);
            async.allowSceneActivation = false;
            async.allowSceneActivation = true;

            // Polls every frame after the load, because the new SceneObjects register from their
            // own Awake.
            yield return async;

            while (GetSceneObjectBySceneId(sceneId.Slice(0, 1)) == null) yield return null;

            isLock = false;
            _StartGotoProcess();
        }

        protected IEnumerator LoadLevelAsync(SceneId sceneId)
        {
            // Like PrefetchScene but replaces the loaded level, with no deferred unload, because
            // the old scene's Unload phase has already run.
            isLock = true;

            string sceneName = sceneId.path.Split('/')[1];

            AsyncOperation async = Application.LoadLevelAsync(sceneName);
            async.allowSceneActivation = false;
            async.allowSceneActivation = true;

            yield return async;

            while (GetSceneObjectBySceneId(sceneId.Slice(0, 1)) == null) yield return null;

            isLock = false;
            _StartGotoProcess();
        }

        /// <summary>
        /// Shows the new top-level scene's root GameObject; the old root is destroyed when the
        /// destination's mode is AdditiveAndDestroy, otherwise hidden only if the old scene uses
        /// autoActive. Returns false, after warning and stopping, when the new scene is not
        /// registered.
        /// </summary>
        protected bool SwitchLevel(SceneObject oldScene, SceneId newSceneId)
        {
            SceneObject so = GetSceneObjectBySceneId(newSceneId);

            if (so == null)
            {
                WarningCanNotFind(newSceneId);
                return false;
            }

            so.transform.root.gameObject.SetActive(true);

            if (_destinedSceneId.loadLevelMode == LoadLevelMode.AdditiveAndDestroy)
            {
                GameObject.Destroy(oldScene.transform.root.gameObject);
            }
            else if (oldScene.autoActive)
                oldScene.transform.root.gameObject.SetActive(false);

            return true;
        }

        #endregion

        #region -----　インスタンス

        private static SceneMediator _instance;

        /// <summary>
        /// SceneMediatorクラスを初期化
        /// </summary>
        public static void Initialize()
        {
            // Repeat calls do nothing; the first creates a GameObject carrying the mediator, with
            // an empty scene map, a root current id, a history manager and empty callback lists.
            if (_initialized) return;

            GameObject go = new GameObject("SceneMidiator");
            _instance = go.AddComponent<SceneMediator>();

            _instance.sceneMap = new Dictionary<string, SceneObject>();

            _instance._currentSceneId = new SceneId("/");
            _instance._histroy = new HistoryManager(_instance);
            _instance.onProcessStart = new List<UnityAction>();
            _instance.onProcessStop = new List<UnityAction>();
            _instance.onProcessChange = new List<UnityAction>();
            _instance.onProcessComplete = new List<UnityAction>();

            _initialized = true;

            // Keeps the mediator alive across LoadLevelAsync, which replaces the loaded level.
            DontDestroyOnLoad(_instance);
        }


        /// <summary>
        /// シーンマネージャ取得
        /// </summary>
        public static SceneMediator GetInstance()
        {
            // Creates the singleton on demand, so a SceneObject's Awake can register before any
            // mediator exists.
            if (_instance == null) Initialize();
            return _instance;
        }

        #endregion

        #region -----　SceneObjectマップ

        /// <summary>
        /// RunTimeで保持しているシーンオブジェクトリストから、
        /// 対象のシーンオブジェクトを返す
        /// </summary>
        public SceneObject GetSceneObjectBySceneId(SceneId sceneId)
        {
            // Lookup is by exact path string; an unknown path gives null, which callers treat as a
            // missing scene.
            if (!sceneMap.ContainsKey(sceneId.path)) return null;

            return sceneMap[sceneId.path];
        }

        /// <summary>
        /// シーンオブジェクトをRunTimeで保持しているシーンオブジェクトリストに追加
        /// </summary>
        public void RegistSceneObject(SceneObject sceneObj)
        {
            // The first object ever registered fixes the default start scene as its top-level
            // segment, so /Title/Menu gives /Title; Start and a Goto to root use it.
            if (_firstSceneId == null) _firstSceneId = sceneObj.sceneId.Slice(0, 1);

            // Re-registering a path replaces the entry, so the newest object for that path wins.
            if (sceneMap.ContainsKey(sceneObj.sceneId.path))
            {
                sceneMap[sceneObj.sceneId.path] = sceneObj;
            }
            else
            {
                sceneMap.Add(sceneObj.sceneId.path, sceneObj);
            }
        }

        private Dictionary<string, SceneObject> sceneMap;
        private SceneId _firstSceneId;

        public SceneId firstSceneId { get { return _firstSceneId; } set { _firstSceneId = value; } }
        public static bool initialized { get { return _initialized; } }

        public List<string> GetScenePathList()
        {
            // Returns a new list, so changing it does not touch the map.
            return sceneMap.Keys.ToList();
        }

        #endregion

        #region -----　Inenr

        private static bool _initialized;

        #endregion

        #region -----　コール

        void Start()
        {
            // Starts the first navigation; if nothing has registered, _firstSceneId is null and
            // Goto returns at once.
            Goto(_firstSceneId);
        }

        #endregion

        #region -----　ワーニング

        private static void WarningCanNotFind(SceneId sceneId)
        {
            // The lock is cleared first because Stop returns early while locked.
            GetInstance().isLock = false;

            if (verbose) Debug.LogWarning("Can not find SceneObject:" + sceneId);
            GetInstance().Stop();
        }

        private static void WarningCanNotFind()
        {
            GetInstance().isLock = false;

            if (verbose) Debug.LogWarning("Can not find SceneObject");
            GetInstance().Stop();
        }

        #endregion

        #region log

        /// <summary>
        /// Has an empty body, so Log calls give no output.
        /// </summary>
        static public void Log(params object[] a)
        {
        }

        #endregion
    }
}
