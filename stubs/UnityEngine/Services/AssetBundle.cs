// Stand-in for UnityEngine's AssetBundle, AssetBundleRequest and AssetBundleManifest (Unity is not
// available here). The game's bundles are art, which is not rebuilt: a bundle holds one asset named
// after the file name of its URL (without query). When the downloaded bytes are UTF-8 text, that
// asset is a TextAsset of them; a PNG image body gives a blank Texture2D and a WAV sound body a blank
// AudioClip (neither is decoded); otherwise (empty or other binary body) it is a blank placeholder, which
// answers a load for any type with a blank asset of that type (a TextAsset cannot be made up: null).
// The manifest is kept simple: asking a text bundle for "AssetBundleManifest" gives a manifest
// listing one bundle name per non-empty line of the text (this is how the server stand-in serves
// it); each bundle's hash is derived from its name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		const string ManifestName = "AssetBundleManifest";

		readonly string _assetName;
		readonly byte[] _text;       // UTF-8 text of a text bundle, null for art
		readonly bool _image;        // a PNG image: the asset is a texture
		readonly bool _sound;        // a WAV sound: the asset is an audio clip
		Object _asset;
		AssetBundleManifest _manifest;
		readonly List<Object> _loaded = new List<Object>();
		bool _unloaded;

		internal AssetBundle(string url, byte[] bytes)
		{
			name = BlankAssets.FileName(url, false);
			_assetName = name.ToLowerInvariant();
			if (bytes != null && bytes.Length > 0 && IsText(bytes)) _text = bytes;
			_image = bytes != null && bytes.Length > 4 && bytes[0] == 0x89 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G';
			_sound = bytes != null && bytes.Length > 12 && Encoding.ASCII.GetString(bytes, 0, 4) == "RIFF" && Encoding.ASCII.GetString(bytes, 8, 4) == "WAVE";
		}

		static bool IsText(byte[] bytes)
		{
			if (Array.IndexOf(bytes, (byte)0) >= 0) return false;
			try
			{
				new UTF8Encoding(false, true).GetString(bytes);
				return true;
			}
			catch (ArgumentException)
			{
				return false;
			}
		}

		bool Holds(string assetName)
		{
			if (assetName == null) return false;
			string n = assetName.ToLowerInvariant();
			return n == _assetName || BlankAssets.FileName(n, true) == BlankAssets.FileName(_assetName, true);
		}

		/// <summary>The names of the assets in the bundle (lower case, as Unity lists them).</summary>
		public string[] GetAllAssetNames()
		{
			return _unloaded ? new string[0] : new[] { _assetName };
		}

		public Object LoadAsset(string name)
		{
			return LoadAsset(name, typeof(Object));
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			return LoadAsset(name, typeof(T)) as T;
		}

		public Object LoadAsset(string name, Type type)
		{
			if (_unloaded) return null;
			if (type == null) type = typeof(Object);
			if (_text != null && string.Equals(name, ManifestName, StringComparison.OrdinalIgnoreCase)
				&& type.IsAssignableFrom(typeof(AssetBundleManifest)))
			{
				if (_manifest == null)
				{
					_manifest = new AssetBundleManifest(Encoding.UTF8.GetString(_text));
					_loaded.Add(_manifest);
				}
				return _manifest;
			}
			if (!Holds(name)) return null;

			if (_asset == null)
			{
				_asset = _text != null
					? (Object)new TextAsset(BlankAssets.FileName(this.name, true), _text)
					: _image || _sound ? BlankAssets.Make(_image ? typeof(Texture2D) : typeof(AudioClip), BlankAssets.FileName(this.name, true))
					: BlankAssets.Prefab(this.name);
				_loaded.Add(_asset);
			}
			if (type.IsInstanceOfType(_asset)) return _asset;
			if (_text != null) return null;
			var blank = BlankAssets.Make(type, BlankAssets.FileName(this.name, true));
			if (blank != null) _loaded.Add(blank);
			return blank;
		}

		/// <summary>Loads at once; the request is already done when it is returned.</summary>
		public AssetBundleRequest LoadAssetAsync(string name)
		{
			return new AssetBundleRequest(LoadAsset(name));
		}

		/// <summary>Frees the bundle; with true also destroys what was loaded from it.</summary>
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (_unloaded) return;
			_unloaded = true;
			if (unloadAllLoadedObjects)
			{
				foreach (var o in _loaded) Object.Destroy(o);
			}
			_loaded.Clear();
		}
	}

	/// <summary>The answer of AssetBundle.LoadAssetAsync.</summary>
	public class AssetBundleRequest : AsyncOperation
	{
		readonly Object _asset;

		internal AssetBundleRequest(Object asset)
		{
			_asset = asset;
			m_progress = 1f;
			m_isDone = true;
		}

		public Object asset { get { return _asset; } }
	}

	/// <summary>The list of the server's bundles, read from the text of the manifest bundle.</summary>
	public class AssetBundleManifest : Object
	{
		readonly string[] _bundles;

		internal AssetBundleManifest(string text)
		{
			name = "AssetBundleManifest";
			_bundles = text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
				.Select(line => line.Trim())
				.Where(line => line.Length > 0)
				.Distinct()
				.ToArray();
		}

		public string[] GetAllAssetBundles()
		{
			return (string[])_bundles.Clone();
		}

		/// <summary>A hash derived from the bundle's name; the all-zero hash for a bundle not listed.</summary>
		public Hash128 GetAssetBundleHash(string assetBundleName)
		{
			if (Array.IndexOf(_bundles, assetBundleName) < 0) return new Hash128();
			byte[] d;
			using (var md5 = MD5.Create()) d = md5.ComputeHash(Encoding.UTF8.GetBytes(assetBundleName));
			return new Hash128(BitConverter.ToUInt32(d, 0), BitConverter.ToUInt32(d, 4), BitConverter.ToUInt32(d, 8), BitConverter.ToUInt32(d, 12));
		}
	}
}
