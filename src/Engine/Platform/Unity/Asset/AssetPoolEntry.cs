using UnityEngine;

namespace Engine.Platform.Unity.Asset
{
	using Engine.Common;

	/// <summary>
	/// アセットプールのエントリ
	/// </summary>
	class AssetPoolEntry
	{
		public int			count;			// 参照カウント
		public IAsset		asset;			// アセット

		public AssetPoolEntry(IAsset asset_container)
		{
			// The count starts at 1 because the entry is created for its first reference.
			count	= 1;
			asset	= asset_container;
		}	//	AssetPoolEntry()
	}	//	AssetPoolEntry
}	//	Engine.Platform.Unity.Asset
