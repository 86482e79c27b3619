/*
 * Loaded asset record with its path, name, error text and asset object, plus a way to unload it.
 */
namespace Engine.Common {
    /// <summary>
    /// 読込済みアセットのインタフェース
    /// </summary>
    public interface IAsset {
        string path { get; }
        string assetName { get; }
        string error { get; }
        object asset { get; }

        void Unload();
    }
}
