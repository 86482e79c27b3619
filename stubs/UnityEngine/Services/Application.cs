// Stand-in for UnityEngine's Application (Unity is not available here): the running player as an
// Android device would report it. Folders sit beside the build output; scene loads go to the
// player's scene loader (UnityEngine.StandIn.Runtime).
using System;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class Application
	{
		static string Folder(string name, bool create)
		{
			string path = Path.Combine(AppContext.BaseDirectory, name);
			if (create && !Directory.Exists(path)) Directory.CreateDirectory(path);
			return path;
		}

		/// <summary>The build output folder; its Resources/ holds what Resources.Load reads.</summary>
		public static string dataPath
		{
			get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); }
		}

		public static string streamingAssetsPath { get { return Folder("StreamingAssets", false); } }
		public static string persistentDataPath { get { return Folder("persistent", true); } }
		public static string temporaryCachePath { get { return Folder("cache", true); } }

		public static bool isPlaying { get { return true; } }

		/// <summary>The game is an Android build.</summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		/// <summary>Answers what UnityEngine.StandIn.Device says (on a LAN unless a test says otherwise).</summary>
		public static NetworkReachability internetReachability { get { return Device.internetReachability; } }

		public static int targetFrameRate
		{
			get { return Runtime.targetFrameRate; }
			set { Runtime.targetFrameRate = value; }
		}

		/// <summary>No browser or store here: the URL is written to standard output.</summary>
		public static void OpenURL(string url)
		{
			Console.WriteLine("OpenURL: " + url);
		}

		public static void LoadLevel(string name)
		{
			Runtime.LoadScene(name, false);
		}

		public static AsyncOperation LoadLevelAsync(string name)
		{
			return Runtime.LoadSceneAsync(name, false);
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string name)
		{
			return Runtime.LoadSceneAsync(name, true);
		}
	}
}
