// Stand-in for UnityEngine's PlayerPrefs (Unity is not available here): typed key/value pairs kept in
// PlayerPrefs.json under Application.persistentDataPath. The file is read on first use and written
// again on every Set* and on Save. A key holds one type; asking for another type gives the default.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		const string TypeString = "string";
		const string TypeInt = "int";
		const string TypeFloat = "float";

		static readonly object _lock = new object();
		// key -> [type, value as invariant text]
		static Dictionary<string, string[]> _prefs;

		static string filePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
		}

		static Dictionary<string, string[]> prefs
		{
			get
			{
				if (_prefs == null)
				{
					_prefs = new Dictionary<string, string[]>();
					string path = filePath;
					if (File.Exists(path))
					{
						try
						{
							var read = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(path));
							if (read != null)
							{
								foreach (var pair in read)
								{
									if (pair.Value != null && pair.Value.Length == 2) _prefs[pair.Key] = pair.Value;
								}
							}
						}
						catch (JsonException e)
						{
							Console.WriteLine("PlayerPrefs: ignoring unreadable " + path + ": " + e.Message);
						}
					}
				}
				return _prefs;
			}
		}

		static void Write()
		{
			string path = filePath;
			string temp = path + "." + Environment.ProcessId + ".tmp";
			var options = new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
			File.WriteAllText(temp, JsonSerializer.Serialize(prefs, options));
			File.Move(temp, path, true);
		}

		static void Set(string key, string type, string value)
		{
			if (key == null) throw new ArgumentNullException("key");
			lock (_lock)
			{
				prefs[key] = new[] { type, value };
				// Every Set rewrites the whole file before it returns. Unity instead keeps changes
				// in memory and writes them to disk on Save or when the application quits.
				Write();
			}
		}

		static string Get(string key, string type)
		{
			if (key == null) return null;
			lock (_lock)
			{
				string[] entry;
				if (prefs.TryGetValue(key, out entry) && entry[0] == type) return entry[1];
				return null;
			}
		}

		public static void SetString(string key, string value)
		{
			Set(key, TypeString, value ?? string.Empty);
		}

		public static string GetString(string key, string defaultValue)
		{
			return Get(key, TypeString) ?? defaultValue;
		}

		public static string GetString(string key)
		{
			return GetString(key, string.Empty);
		}

		public static void SetInt(string key, int value)
		{
			Set(key, TypeInt, value.ToString(CultureInfo.InvariantCulture));
		}

		public static int GetInt(string key, int defaultValue)
		{
			string text = Get(key, TypeInt);
			int value;
			return text != null && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static void SetFloat(string key, float value)
		{
			Set(key, TypeFloat, value.ToString("R", CultureInfo.InvariantCulture));
		}

		public static float GetFloat(string key, float defaultValue)
		{
			string text = Get(key, TypeFloat);
			float value;
			return text != null && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
		}

		public static float GetFloat(string key)
		{
			return GetFloat(key, 0f);
		}

		public static bool HasKey(string key)
		{
			if (key == null) return false;
			lock (_lock) { return prefs.ContainsKey(key); }
		}

		public static void DeleteKey(string key)
		{
			if (key == null) return;
			lock (_lock)
			{
				// A removed key reaches the file at once here, and so does DeleteAll below. Unity
				// keeps deletions in memory until the preferences are next saved.
				if (prefs.Remove(key)) Write();
			}
		}

		public static void DeleteAll()
		{
			lock (_lock)
			{
				prefs.Clear();
				Write();
			}
		}

		public static void Save()
		{
			lock (_lock) { Write(); }
		}
	}
}
