// Stand-in for UnityEngine's Resources (Unity is not available here): loads from the Resources folder
// beside the build output (src/Resources is copied there). A file there, whatever its extension
// (.json, .txt, .bytes ...), is a TextAsset found by its path without extension (case-insensitively,
// as Unity does). Any other path is asked of UnityEngine.StandIn.Runtime.prefabProvider (the
// player's prefab table); failing that, the art is missing here and a blank asset of the wanted type
// is given (a placeholder prefab for GameObject or no type). A missing TextAsset is null.
// The same path gives the same object again while it lives, as in Unity.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

		static string root
		{
			get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
		}

		public static Object Load(string path)
		{
			return Load(path, null);
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		/// <summary>Loads at once; the request is already done when it is returned.</summary>
		public static ResourceRequest LoadAsync(string path)
		{
			return new ResourceRequest(Load(path));
		}

		static Object Load(string path, Type type)
		{
			if (path == null) return null;
			path = path.Replace('\\', '/').Trim('/');
			string key = path.ToLowerInvariant() + "|" + (type == null ? "" : type.FullName);
			Object cached;
			if (_loaded.TryGetValue(key, out cached) && cached != null) return cached;

			Object found = Find(path, type);
			if (found != null) _loaded[key] = found;
			else _loaded.Remove(key);
			return found;
		}

		static Object Find(string path, Type type)
		{
			bool wantsText = type == null || type == typeof(Object) || typeof(TextAsset).IsAssignableFrom(type);
			if (wantsText)
			{
				string file = FindFile(path);
				if (file != null) return new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
				if (type != null && typeof(TextAsset).IsAssignableFrom(type)) return null;
			}

			if (Runtime.prefabProvider != null)
			{
				Object prefab = Runtime.prefabProvider(path);
				if (prefab != null)
				{
					if (type == null || type.IsInstanceOfType(prefab)) return prefab;
					var go = prefab as GameObject;
					if (go != null && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
				}
			}

			return BlankAssets.Make(type, BlankAssets.FileName(path, false));
		}

		/// <summary>The file under the Resources folder whose path without extension is the given path.</summary>
		static string FindFile(string path)
		{
			string dir = root;
			if (!Directory.Exists(dir)) return null;
			string[] segments = path.Split('/');
			for (int i = 0; i < segments.Length - 1; i++)
			{
				dir = Match(Directory.GetDirectories(dir), segments[i], false);
				if (dir == null) return null;
			}
			return Match(Directory.GetFiles(dir), segments[segments.Length - 1], true);
		}

		static string Match(string[] entries, string name, bool dropExtension)
		{
			Array.Sort(entries, StringComparer.Ordinal);
			string loose = null;
			foreach (string entry in entries)
			{
				if (entry.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
				string entryName = dropExtension ? Path.GetFileNameWithoutExtension(entry) : Path.GetFileName(entry);
				if (entryName == name) return entry;
				if (loose == null && string.Equals(entryName, name, StringComparison.OrdinalIgnoreCase)) loose = entry;
			}
			return loose;
		}
	}

	/// <summary>The answer of Resources.LoadAsync.</summary>
	public class ResourceRequest : AsyncOperation
	{
		readonly Object _asset;

		internal ResourceRequest(Object asset)
		{
			_asset = asset;
			m_progress = 1f;
			m_isDone = true;
		}

		public Object asset { get { return _asset; } }
	}
}
