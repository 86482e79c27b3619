/*
 * Receives one callback for each finished model or asset bundle request and one when all of a
 * scene's requests end.
 */
using Engine.Common;

namespace Engine.Platform.Unity.Asset {
    /// <summary>
    /// シーンアセット読込の通知を受け取るハンドラ
    /// </summary>
    public interface ISceneAssetEventHandler {
        void OnEndModelRequest(IAsset asset);
        void OnEndAssetBundleRequest(IAsset asset);
        void OnEndAllAssetRequests(ISceneAssetRequestDescription desc);
    }
}
