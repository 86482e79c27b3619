/*
 * Performs the startup wiring: scene assets, the model layer and its production endpoint, the
 * frame rate, and the asset pool's executor, coroutine host, paths and version key. It then sets
 * the shared task and audio holders. The asset pool is configured before its helper initializes.
 * The audio holder is set before the dialog hooks, which read it each time a dialog is pushed or
 * popped.
 */
using Engine.Common;
using Engine.Platform.Unity;
using Engine.Platform.Unity.Asset;
using Engine.Platform.Unity.NGUI.Dialog;
using Engine.Sound;
using Game.Bacon.Sound;
using ModelSuite;
using SceneSuite;

namespace Game.Bootstrap
{
    /// <summary>
    /// 初期化
    /// </summary>
    public class Booter : Singleton<Booter>
    {
        /// <summary>
        /// The private constructor keeps outside code from creating instances with new.
        /// </summary>
        private Booter() { }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Boot()
        {
            // シーンアセット初期化
            SceneAssetInitializer.Initialize();
            
            // ModelSuite初期化
            ModelManager.Initialize();
            ModelManager.ProductionPath = Constants.productionURL;
            
            // フレームレート設定
            UnityEngine.Application.targetFrameRate = Constants.targetFrameRate;

            // アセットプールの設定
            AssetPool.instance.RegistExecutor(GameInstance.instance.taskExecutor);
            AssetPool.instance.RegistMono(SingletonBehaviour<GameMain>.instance);
            AssetPool.instance.SetRawPath(Constants.rawAssetURL);
            AssetPool.instance.SetBundlePath(Constants.bundleURL);
            AssetPool.instance.SetVersionKey(Constants.assetVersion);

            // アセットプールヘルパー初期化
            AssetPoolHelper.instance.Initialize();

            // 共通初期化
            TaskExecutorHolder.instance.taskExecutor = GameInstance.instance.taskExecutor;
            AudioManagerHolder.instance.audioManager = SingletonBehaviour<UnityAudioManager>.instance;

            // BGMのループ区間設定
            SingletonBehaviour<UnityAudioManager>.instance.DefineLoopLength("BGM_system_maintheme.mp3", 11.851f, 47.407f);

            // ダイアログ出現時
            DialogStack.instance.onPush += () =>
            {
                // All four dialog hooks play a popup sound: the show sound on pushes and the
                // dismiss sound on pops.
                AudioManagerHolder.instance.audioManager.PlaySE(SE.POPUP_SHOW.filename());
            };

            DialogStack.instance.onFirstPush += () =>
            {
                AudioManagerHolder.instance.audioManager.PlaySE(SE.POPUP_SHOW.filename());
            };

            // ダイアログ消去時
            DialogStack.instance.onPop += () =>
            {
                AudioManagerHolder.instance.audioManager.PlaySE(SE.POPUP_DISMISS.filename());
            };

            DialogStack.instance.onFirstPop += () =>
            {
                AudioManagerHolder.instance.audioManager.PlaySE(SE.POPUP_DISMISS.filename());
            };
        }
    }
}
