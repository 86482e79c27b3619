using System.IO;

namespace Engine.Platform.Unity.Asset
{
	using Engine.Common;

	/// <summary>
	/// 読込済みのアセット
	/// </summary>
	/// <remarks>
	/// path is the requested name, or the local cache file of a raw file (whose asset is null: the
	/// file itself is the result). assetName is the file name of path, which is the name the pool
	/// was asked for.
	/// </remarks>
	public class CachedAsset : IAsset
	{
		string	_path;
		object	_asset;

		public CachedAsset(string path, object asset)
		{
			_path	= path;
			_asset	= asset;
		}

		public string path { get { return _path; } }

		public string assetName { get { return Path.GetFileName(_path); } }

		public string error { get { return null; } }

		public object asset { get { return _asset; } }

		/// <summary>
		/// Drops the reference, so the loaded object can be freed.
		/// </summary>
		public void Unload()
		{
			_asset = null;
		}
	}	//	CachedAsset
}	//	Engine.Platform.Unity.Asset
