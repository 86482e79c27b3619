/*
 * Load progress view: a progress value and an OnProgress event carrying the float progress.
 */
namespace Engine.Common {
    /// <summary>
    /// IAsset読込状態クラス
    /// 読込状態のプロパティやイベントを公開する
    /// </summary>
    public interface IAssetLoadState {
        float progress{ get; }

        event System.Action<float> OnProgress;
    }
}
