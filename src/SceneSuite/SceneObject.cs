using System.Collections;
using UnityEngine;
using System.Collections.Generic;

namespace SceneSuite
{
    /// <summary>
    /// One screen in the hierarchy. It registers its absolute path in Awake; the mediator drives
    /// its phases.
    /// </summary>
    public class SceneObject : MonoBehaviour
    {

        public string scenePath;	// シーンのパス "/";

        #region -----　シーン遷移メソッド

        [HideInInspector]
        public List<SceneEventDelegate> onPreLoad;		// ロード前イベント

        [HideInInspector]
        public List<SceneEventDelegate> onLoad;         // ロード時イベント

        [HideInInspector]
        public List<SceneEventDelegate> onInit;         // 初期化終了時通知

        [HideInInspector]
        public List<SceneEventDelegate> onGoto;         // 処理終了時通知

        [HideInInspector]
        public List<SceneEventDelegate> onUnload;       // 削除時イベント

        #endregion

        #region-----　内部変数

        public SceneId sceneId;
        [SerializeField]
        ProcessState processState;
        /// <summary>
        /// When true, the active state follows the phases: hidden after Awake and after Unload,
        /// shown by Load and Init.
        /// </summary>
        public bool autoActive = true;

        // 処理に対する目安になるようなものがあったらいれとく
        [HideInInspector]
        public float timeOutInterval = 500;

        #endregion

        /// <summary>
        /// Read by SceneMediator.Goto to decide whether a running move can take a new destination
        /// without a restart.
        /// </summary>
        public ProcessState ProcessState { get { return processState; } }

        //  上位４階層に親を探す
        public static SceneObject SearchParent(Transform trans, int depth = 4)
        {
            // Checks up to depth ancestors, starting with the parent; the object itself is not
            // checked. Reaching the root first gives null.
            if (trans.parent == null) return null;
            while (depth-- > 0 && trans.parent != null)
            {
                SceneObject so = trans.parent.GetComponent<SceneObject>();
                if (so != null)
                {
                    return so;
                }
                trans = trans.parent;
            }
            return null;
        }

        /// <summary>
        /// The parent's absolute path followed by this object's path; relative parents resolve
        /// recursively. Absolute paths, and objects with no SceneObject ancestor, return unchanged.
        /// </summary>
        public static string Relative2Absolute(SceneObject scene, int depth = 4)
        {
            if (!SceneId.IsRelativePath(scene.scenePath)) { return scene.scenePath; }
            SceneObject so = SceneObject.SearchParent(scene.transform, 4);

            if (so == null) { return scene.scenePath; }

            if (SceneId.IsRelativePath(so.scenePath)) { return Relative2Absolute(so, 4) + scene.scenePath; }

            return so.scenePath + scene.scenePath;
        }

        void Awake()
        {
            // A relative path with no SceneObject ancestor leaves the object unregistered.
            if (SceneId.IsRelativePath(scenePath))
            {
                if (transform.parent != null)
                {
                    SceneObject so = SceneObject.SearchParent(transform, 4);
                    if (so == null) { Debug.LogWarning("相対パスが指定されていますが親SceneObjectが見つかりませんでした。上位4階層までにSceneObjectを設定してください"); }
                    else
                    {
                        scenePath = SceneObject.Relative2Absolute(this, 4);
                        Regist(new SceneId(scenePath));
                    }
                }
            }
            else
            {
                Regist(new SceneId(scenePath));
            }

            // ActiveをGoで管理する
            if (autoActive) gameObject.SetActive(false);
        }

        /// <summary>
        /// Stores the normalized path and registers; a same-path object registered later replaces
        /// this one.
        /// </summary>
        internal void Regist(SceneId sceneId)
        {
            this.sceneId = sceneId;
            scenePath = sceneId.path;
            SceneMediator.GetInstance().RegistSceneObject(this);
        }


        #region	-----　スコープ内に配置するメソッド群

        /// <summary>
        /// Layout shared by all five phases: set the state, run the virtual hook, run each listed
        /// delegate's iterator in order skipping nulls, then reset the state to None. A stopped
        /// phase keeps its state until StopProcess.
        /// </summary>
        internal IEnumerator _PreLoad()
        {
            processState = ProcessState.PreLoad;
            // Kept inactive until Load.
            gameObject.SetActive(false);

            SceneMediator.Log("<OnPreLoad:" + sceneId.path + ">");

            // 個別処理
            IEnumerator onItr = OnPreLoad();
            while (onItr.MoveNext()) yield return onItr.Current;

            List<SceneEventDelegate> l = onPreLoad;
            if (l == null || l.Count == 0)
            {
                processState = ProcessState.None;
                yield break;
            }

            // 汎用処理
            foreach (SceneEventDelegate itr in l)
            {
                IEnumerator itr3 = itr.GetDelegateMethod();
                if (itr3 == null) continue;
                while (itr3.MoveNext()) yield return itr3.Current;
            }

            processState = ProcessState.None;
        }

        internal IEnumerator _Load()
        {
            processState = ProcessState.Load;
            // Load and Init both activate the object.
            gameObject.SetActive(true);

            SceneMediator.Log("<OnLoad:" + sceneId.path + ">");

            // 個別処理
            IEnumerator onItr = OnLoad();
            while (onItr.MoveNext()) yield return onItr.Current;

            List<SceneEventDelegate> l = onLoad;
            if (l == null || l.Count == 0)
            {
                processState = ProcessState.None;
                yield break;
            }

            // 汎用処理
            foreach (SceneEventDelegate itr in l)
            {
                IEnumerator itr3 = itr.GetDelegateMethod();
                if (itr3 == null) continue;
                while (itr3.MoveNext()) yield return itr3.Current;
            }

            processState = ProcessState.None;
        }

        internal IEnumerator _Init()
        {
            processState = ProcessState.Init;
            gameObject.SetActive(true);

            SceneMediator.Log("<OnInit:" + sceneId.path + ">");

            // 個別処理
            IEnumerator onItr = OnInit();
            while (onItr.MoveNext()) yield return onItr.Current;

            List<SceneEventDelegate> l = onInit;
            if (l == null || l.Count == 0)
            {
                processState = ProcessState.None;
                yield break;
            }

            // 汎用処理
            foreach (SceneEventDelegate itr in l)
            {
                IEnumerator itr3 = itr.GetDelegateMethod();
                if (itr3 == null) continue;
                while (itr3.MoveNext()) yield return itr3.Current;
            }

            processState = ProcessState.None;
        }

        internal IEnumerator _Goto()
        {
            // Goto leaves the active state as it is.
            processState = ProcessState.Goto;

            SceneMediator.Log("<OnGoto:" + sceneId.path + ">");

            // 個別処理
            IEnumerator onItr = OnGoto();
            while (onItr.MoveNext()) yield return onItr.Current;

            List<SceneEventDelegate> l = onGoto;
            if (l == null || l.Count == 0)
            {
                processState = ProcessState.None;
                yield break;
            }

            // 汎用処理
            foreach (SceneEventDelegate itr in l)
            {
                IEnumerator itr3 = itr.GetDelegateMethod();
                if (itr3 == null) continue;
                while (itr3.MoveNext()) yield return itr3.Current;
            }

            processState = ProcessState.None;
        }

        internal IEnumerator _UnLoad()
        {
            processState = ProcessState.Unload;

            SceneMediator.Log("<OnUnload:" + sceneId.path + ">");

            // 個別処理
            IEnumerator onItr = OnUnLoad();
            while (onItr.MoveNext()) yield return onItr.Current;

            List<SceneEventDelegate> l = onUnload;
            if (l == null || l.Count == 0)
            {
                // Hidden on both exits, only when autoActive.
                if (autoActive)
                    gameObject.SetActive(false);

                processState = ProcessState.None;
                yield break;
            }

            // 汎用処理
            foreach (SceneEventDelegate itr in l)
            {
                IEnumerator itr3 = itr.GetDelegateMethod();
                if (itr3 == null) continue;
                while (itr3.MoveNext()) yield return itr3.Current;
            }

            if (autoActive)
                gameObject.SetActive(false);

            processState = ProcessState.None;
        }

        #endregion


        #region -----　スコープをまたいで呼び出されるメソッド群

        /// <summary>
        /// ロード前
        /// </summary>
        public virtual IEnumerator OnPreLoad() { yield break; }

        /// <summary>
        /// ロード時
        /// </summary>
        public virtual IEnumerator OnLoad() { yield break; }

        /// <summary>
        /// 初期化完了時
        /// </summary>
        public virtual IEnumerator OnInit() { yield break; }

        /// <summary>
        /// ゴートーフェイズ
        /// </summary>
        public virtual IEnumerator OnGoto() { yield break; }

        /// <summary>
        /// アンロード時
        /// </summary>
        public virtual IEnumerator OnUnLoad() { yield break; }

        /// <summary>
        /// Resets the state only; iterators already running are not halted.
        /// </summary>
        public void StopProcess()
        {
            processState = ProcessState.None;
        }
        #endregion
    }
}
