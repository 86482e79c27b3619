/*
 * Contract for an asset cache service. Loads and fetches come in callback forms that return an
 * IAssetLoadState for tracking progress, and fetches also come in synchronous forms that return
 * the IAsset directly. Raw variants handle unprocessed assets and have their own delete. Unloading
 * works by file name, by asset or for everything, and a manifest load reports names or an error
 * through callbacks.
 */
using System;
using UnityEngine;

namespace Engine.Common {
	/// <summary>
	/// Assetキャッシュサービス
	/// </summary>
	public interface IAssetPool {
		/// <summary>
		/// Assetロード
		/// </summary>
		IAssetLoadState Load (string filename, Action<IAsset> onfinish);
		IAssetLoadState InterruptLoad (string filename, Action<IAsset> onfinish);

		/// <summary>
		/// Asset取得
		/// </summary>
		IAssetLoadState Fetch (string filename, Action<IAsset> onfinish);
        IAsset Fetch (string filename);

		/// <summary>
		/// 未加工Asset取得
		/// </summary>
		IAssetLoadState RawFetch (string filename, Action<IAsset> onfinish);
		IAssetLoadState InterruptRawFetch (string filename, Action<IAsset> onfinish);
		IAsset RawFetch (string filename);
		void RawDelete (string filename);

		/// <summary>
		/// Assetアンロード
		/// </summary>
		void Unload (string  filename);
		void Unload (IAsset asset);
		void UnloadAll ();

		/// <summary>
		/// Manifestをロード
		/// </summary>
		void LoadManifest (string filename, Action<String[]> onupdate, Action<string> onerro);

		// キャッシュ済みか判別 ★True=ロード完了。False=ロード中。
		bool isCached (string filename);
	}
}
