using System.IO;

namespace Engine.Platform.Unity.Asset
{
	using Engine.Common;

	/// <summary>
	/// 読込に失敗したアセット
	/// </summary>
	/// <remarks>
	/// asset is always null and error says why. assetName is the file name of path, which is the
	/// name the pool was asked for, so a caller can request it again by that name.
	/// </remarks>
	public class NullAsset : IAsset
	{
		string	_path;
		string	_error;

		public NullAsset(string path, string error)
		{
			_path	= path;
			_error	= error;
		}

		public string path { get { return _path; } }

		public string assetName { get { return Path.GetFileName(_path); } }

		public string error { get { return _error; } }

		public object asset { get { return null; } }

		public void Unload()
		{
		}
	}	//	NullAsset
}	//	Engine.Platform.Unity.Asset
