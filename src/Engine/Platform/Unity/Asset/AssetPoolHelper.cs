using UnityEngine;
using System;
using System.Collections;

namespace Engine.Platform.Unity.Asset
{
	using Engine.Common;

	/// <summary>
	/// アセットプールの便利機能
	/// </summary>
	public class AssetPoolHelper : Singleton<AssetPoolHelper>
	{
		IAssetPool _pool;

		private AssetPoolHelper() { }

		/// <summary>
		/// Binds the helper to the asset pool.
		/// </summary>
		public void Initialize()
		{
			_pool = AssetPool.instance;
		}

		static IAssetPool pool
		{
			get
			{
				if ( null == instance._pool ) instance.Initialize();
				return instance._pool;
			}
		}

		/// <summary>
		/// テクスチャアセットを読み込み、UITexture に設定します。
		/// </summary>
		/// <remarks>
		/// Takes a reference (callers unload it by name). onset (may be null) runs once the texture
		/// is set; nothing is set when the load fails or the UITexture is gone by then.
		/// </remarks>
		public static void SetImage(UITexture texture, string name, Action<UITexture> onset)
		{
			pool.Load(name, (IAsset asset) =>
			{
				if ( !string.IsNullOrEmpty(asset.error) ) return;
				if ( null == texture )
				{
					pool.Unload(name);
					return;
				}
				texture.mainTexture = asset.asset as Texture;
				if ( null != onset ) onset(texture);
			});
		}

		/// <summary>
		/// アセットがプールに入るまで待ちます（失敗しても終了します）。
		/// </summary>
		public static IEnumerator CoLoad(string name)
		{
			bool done = false;
			pool.Fetch(name, (IAsset asset) => { done = true; });
			while ( !done ) yield return null;
		}

		/// <summary>
		/// 未加工ファイルがキャッシュされるまで待ちます（失敗しても終了します）。
		/// </summary>
		public static IEnumerator CoRawFetch(string name)
		{
			bool done = false;
			pool.RawFetch(name, (IAsset asset) => { done = true; });
			while ( !done ) yield return null;
		}

		/// <summary>
		/// 先読み: 各アセットの参照を取って読み込みます。
		/// </summary>
		public static void LoadAssets(AssetRequestContainer container)
		{
			container.Start(pool.Load);
		}

		/// <summary>
		/// 各アセットを取得します（未読込のものは読み込みます）。
		/// </summary>
		public static void FetchAssets(AssetRequestContainer container)
		{
			container.Start(pool.Fetch);
		}
	}	//	AssetPoolHelper

	/// <summary>
	/// AssetPoolHelper.SetImage を UITexture の拡張メソッドとして呼べるようにします。
	/// </summary>
	public static class AssetPoolHelperExtension
	{
		public static void SetImage(this UITexture texture, string name, Action<UITexture> onset)
		{
			AssetPoolHelper.SetImage(texture, name, onset);
		}
	}	//	AssetPoolHelperExtension
}	//	Engine.Platform.Unity.Asset
