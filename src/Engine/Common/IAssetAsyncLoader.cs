/*
 * Asynchronous loader contract for the asset at path: Load begins the load, Finish takes the
 * finished IAsset, and OnFinish carries it.
 */
namespace Engine.Common {
    /// <summary>
    /// IAssetの非同期ローダー
    /// 読込の開始、終了イベントや、読込対象の情報を公開する
    /// </summary>
    public interface IAssetAsyncLoader {
        event System.Action<IAsset> OnFinish;
        string path { get; }
        
        void Finish(IAsset asset_container);
        void Load();
    }
}
