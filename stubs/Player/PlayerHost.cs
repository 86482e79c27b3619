// Stand-in for the Unity player's input device and screen (Unity is not available here): boots a scene
// and carries out the commands `send TYPE METHOD [ARG]`, `tap NAME [X,Y]`, `gui LABEL`, `wait SECONDS`, `screen`,
// `answer PATH STATUS [MESSAGE]`, `versions`, `quit`.
// Used by Program and by the tests. Each boot starts a fresh server stand-in (stubs/Server) on a free
// loopback port and points Game.Constants.productionURL and assetURL at it (that is the setting).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using StandIn.Server;
using UnityEngine;
using UnityEngine.StandIn;
using Object = UnityEngine.Object;

namespace StandIn.Player
{
	public static class PlayerHost
	{
		/// <summary>Set by the `quit` command.</summary>
		public static bool quitRequested { get; private set; }
		static bool s_quitSent;

		/// <summary>The server stand-in of the current boot.</summary>
		public static GameServer server { get; private set; }

		/// <summary>Where the server keeps its users between runs, beside the PlayerPrefs file.</summary>
		public static string usersFile { get { return Path.Combine(Application.persistentDataPath, "ServerUsers.json"); } }

		/// <summary>A fresh world with the scene table registered and the scene loaded (one frame run).</summary>
		public static void Boot(string scene)
		{
			Runtime.Reset();
			if (server != null) server.Dispose();
			server = new GameServer(usersFile);
			var constants = typeof(Game.GameMain).Assembly.GetType("Game.Constants");
			constants.GetField("productionURL").SetValue(null, server.baseUrl + "api/");
			constants.GetField("assetURL").SetValue(null, server.baseUrl);
			quitRequested = false;
			s_quitSent = false;
			Scenes.Register();
			Scenes.AddComponentScene(scene);
			Runtime.LoadScene(scene, false);
			Runtime.Frame();
		}

		/// <summary>Sends OnApplicationQuit once, as the player does on the way out.</summary>
		public static void Quit()
		{
			if (s_quitSent) return;
			s_quitSent = true;
			Runtime.SendToAll("OnApplicationQuit", null);
		}

		/// <summary>Runs one command line; returns what it printed (which also goes to standard output).</summary>
		public static string Execute(string commandLine)
		{
			var captured = new StringWriter();
			var original = Console.Out;
			Console.SetOut(new Tee(original, captured));
			try { Run((commandLine ?? "").Trim()); }
			catch (Exception e) { Debug.LogException(e); }
			finally { Console.SetOut(original); }
			return captured.ToString();
		}

		static void Run(string line)
		{
			if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal)) return;
			int space = line.IndexOf(' ');
			string verb = space < 0 ? line : line.Substring(0, space);
			string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
			switch (verb)
			{
				case "send": Send(rest); break;
				case "tap": Tap(rest); break;
				case "gui":
					Runtime.PressGuiButton(rest);
					Runtime.Frame();
					Runtime.Pace();
					break;
				case "wait":
					float seconds;
					if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
						Console.WriteLine("wait: not a number of seconds: " + rest);
					else Runtime.RunFor(seconds);
					break;
				case "screen": Console.Write(Screen()); break;
				case "answer": Answer(rest); break;
				case "versions":
					server.masterVersion = (int.Parse(server.masterVersion) + 1).ToString();
					server.resourceVersion = (int.Parse(server.resourceVersion) + 1).ToString();
					Console.WriteLine("versions: master " + server.masterVersion + ", resource " + server.resourceVersion);
					break;
				case "quit": quitRequested = true; break;
				default: Console.WriteLine("unknown command: " + line); break;
			}
		}

		/// <summary>`answer PATH STATUS [MESSAGE]`: the server stand-in answers the next request of that api path so.</summary>
		static void Answer(string args)
		{
			var parts = args.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
			int status;
			if (parts.Length < 2 || !int.TryParse(parts[1], out status)) { Console.WriteLine("usage: answer PATH STATUS [MESSAGE]"); return; }
			server.AnswerNext(parts[0].TrimStart('/'), status, parts.Length > 2 ? parts[2] : null);
		}

		// ---- send ----

		static void Send(string args)
		{
			var parts = args.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length < 2) { Console.WriteLine("usage: send TYPE METHOD [ARG]"); return; }
			string typeName = parts[0], methodName = parts[1];
			string arg = parts.Length > 2 ? parts[2] : null;

			Component target = FindComponent(typeName);
			if (target == null) { Console.WriteLine("send: no active " + typeName); return; }

			MethodInfo method = FindMethod(target.GetType(), methodName, arg != null);
			if (method == null) { Console.WriteLine("send: " + typeName + " has no method " + methodName); return; }

			object[] values = null;
			var ps = method.GetParameters();
			if (ps.Length == 1)
			{
				string error;
				object value = Convert(arg, ps[0].ParameterType, out error);
				if (error != null) { Console.WriteLine("send: " + error); return; }
				values = new[] { value };
			}
			object result;
			try { result = method.Invoke(target, values); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return; }
			var routine = result as IEnumerator;
			if (routine != null && target is MonoBehaviour) ((MonoBehaviour)target).StartCoroutine(routine);
		}

		/// <summary>A touch on the active object of that name (or path; NAME#k the k-th of them, as `screen` numbers them),
		/// at its centre or at X,Y of its own plane: the touch position is set there, then OnPress(true), OnPress(false)
		/// and OnClick, as NGUI's UICamera sends them to the object under the finger.</summary>
		static void Tap(string args)
		{
			int space = args.LastIndexOf(' ');
			Vector2 point = Vector2.zero;
			string error = null;
			object at = space > 0 ? Convert(args.Substring(space + 1), typeof(Vector2), out error) : null;
			if (at != null && error == null) { point = (Vector2)at; args = args.Substring(0, space).TrimEnd(); }
			var go = Pick(Matches(args, (o, name) => o.name == name || PathEndsWith(o.transform, name)), o => o, args, GameObject.Find);
			if (go == null) { Console.WriteLine("tap: no active object named " + args); return; }
			var eye = Engine.Platform.Unity.CameraSet.Fetch(go.layer);
			if (eye != null) Device.mousePosition = eye.WorldToScreenPoint(go.transform.TransformPoint(new Vector3(point.x, point.y, 0f)));
			go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>The active and enabled component whose type (or else a base type) has that simple name: TYPE#k the
		/// k-th of them, as `screen` numbers them; else the first in the top dialog, else the first.</summary>
		static Component FindComponent(string typeName)
		{
			for (int pass = 0; pass < 2; pass++)
			{
				var found = new List<Component>();
				foreach (var go in Matches(typeName, (o, name) => true))
					foreach (var c in go.GetComponents<Component>())
					{
						var b = c as Behaviour;
						if (b != null && !b.enabled) continue;
						for (var t = c.GetType(); t != null; t = pass == 0 ? null : t.BaseType)
							if (t.Name == typeName.Split('#')[0]) { found.Add(c); break; }
					}
				var c0 = Pick(found, c => c.gameObject, typeName, n => null);
				if (c0 != null || found.Count > 0) return c0;
			}
			return null;
		}

		/// <summary>The active objects that match NAME (of NAME#k), in hierarchy order.</summary>
		static List<GameObject> Matches(string name, Func<GameObject, string, bool> match)
		{
			name = name.Split('#')[0];
			var found = new List<GameObject>();
			foreach (var go in Runtime.AllGameObjects())
				if (go.activeInHierarchy && match(go, name)) found.Add(go);
			return found;
		}

		/// <summary>NAME#k: the k-th found; NAME: the first found in the top dialog of the stack, else `plain` of NAME.</summary>
		static T Pick<T>(List<T> found, Func<T, GameObject> objectOf, string name, Func<string, T> plain) where T : class
		{
			int hash = name.LastIndexOf('#'), k;
			if (hash > 0 && int.TryParse(name.Substring(hash + 1), out k)) return 0 < k && k <= found.Count ? found[k - 1] : null;
			var top = Engine.Common.Singleton<Engine.Platform.Unity.NGUI.Dialog.DialogStack>.instance.Peek();
			if (top != null)
				foreach (var f in found)
					if (objectOf(f).transform.IsChildOf(top.transform)) return f;
			return plain(name) ?? (found.Count > 0 ? found[0] : null);
		}

		static bool PathEndsWith(Transform t, string path)
		{
			var parts = path.TrimStart('/').Split('/');
			if (parts.Length < 2) return false;
			for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
				if (t == null || t.name != parts[i]) return false;
			return true;
		}

		static MethodInfo FindMethod(Type type, string name, bool hasArg)
		{
			MethodInfo none = null, one = null;
			for (var t = type; t != null; t = t.BaseType)
				foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (n == 0 && none == null) none = m;
					if (n == 1 && one == null) one = m;
				}
			return hasArg ? one ?? none : none ?? one;
		}

		static object Convert(string arg, Type type, out string error)
		{
			error = null;
			if (arg == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
			try
			{
				if (type == typeof(string) || type == typeof(object)) return arg;
				if (type == typeof(bool)) return bool.Parse(arg);
				if (type.IsEnum) return Enum.Parse(type, arg, true);
				if (type == typeof(Vector2))
				{
					var xy = arg.Split(',');
					return new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
				}
				if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
				{
					var go = GameObject.Find(arg);
					if (go == null) { error = "no active object named " + arg; return null; }
					if (type == typeof(GameObject)) return go;
					var c = go.GetComponent(type);
					if (c == null) error = arg + " has no " + type.Name;
					return c;
				}
				return System.Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
			}
			catch (Exception e)
			{
				error = "cannot convert '" + arg + "' to " + type.Name + ": " + e.Message;
				return null;
			}
		}

		// ---- screen ----

		/// <summary>The active objects in hierarchy order, indented by depth, with their components and the
		/// texts, sprite names and texture names they show, an audio source's clip and whether it plays; then the
		/// IMGUI buttons of the last frame. The k-th (k > 1) active object of a name gets "#k" at the end of its line, the
		/// k-th enabled game component of a type "TYPE#k", as `tap` and `send` take them.</summary>
		public static string Screen()
		{
			var sb = new StringBuilder();
			var seen = new Dictionary<string, int>();
			foreach (var root in Runtime.RootObjects()) Describe(root, 0, sb, seen);
			var buttons = Runtime.GuiButtons();
			if (buttons.Count > 0)
			{
				sb.Append("[gui]");
				foreach (var b in buttons) sb.Append(" \"").Append(b).Append('"');
				sb.Append('\n');
			}
			return sb.ToString();
		}

		static void Describe(GameObject go, int depth, StringBuilder sb, Dictionary<string, int> seen)
		{
			if (!go.activeSelf) return;
			sb.Append(' ', depth * 2).Append(go.name);
			string k = Count(seen, "/" + go.name);
			var parts = new List<string>();
			foreach (var c in go.GetComponents<Component>())
			{
				if (c is Transform) continue;
				var s = new StringBuilder(c.GetType().Name);
				var b = c as Behaviour;
				if (b != null && !b.enabled) s.Append(" (off)");
				else if (c.GetType().Assembly != typeof(Component).Assembly) s.Append(Count(seen, c.GetType().Name));
				AppendShown(c, s);
				parts.Add(s.ToString());
			}
			if (parts.Count > 0) sb.Append(" [").Append(string.Join(", ", parts.ToArray())).Append(']');
			sb.Append(k == "" ? "" : " " + k).Append('\n');
			foreach (Transform child in go.transform) Describe(child.gameObject, depth + 1, sb, seen);
		}

		static string Count(Dictionary<string, int> seen, string key)
		{
			int k;
			seen.TryGetValue(key, out k);
			seen[key] = ++k;
			return k > 1 ? "#" + k : "";
		}

		static void AppendShown(Component c, StringBuilder s)
		{
			string text = Read(c, "text") as string;
			if (text != null) s.Append(" text=\"").Append(text.Replace("\n", "\\n")).Append('"');
			object sprite = Read(c, "spriteName");
			if (sprite is string && (string)sprite != "") s.Append(" sprite=").Append(sprite);
			var texture = Read(c, "mainTexture") as Object;
			if (texture != null && texture.name != "") s.Append(" texture=").Append(texture.name);
			var audio = c as AudioSource;
			if (audio != null && audio.clip != null) s.Append(" clip=").Append(audio.clip.name).Append(audio.isPlaying ? " playing" : "");
		}

		static object Read(object target, string property)
		{
			try
			{
				var p = target.GetType().GetProperty(property, BindingFlags.Instance | BindingFlags.Public);
				return p == null || !p.CanRead || p.GetIndexParameters().Length > 0 ? null : p.GetValue(target, null);
			}
			catch (Exception) { return null; }
		}

		/// <summary>Writes to two writers (the console and the capture of one command).</summary>
		sealed class Tee : TextWriter
		{
			readonly TextWriter a, b;
			public Tee(TextWriter a, TextWriter b) { this.a = a; this.b = b; }
			public override Encoding Encoding { get { return a.Encoding; } }
			public override void Write(char value) { a.Write(value); b.Write(value); }
			public override void Write(string value) { a.Write(value); b.Write(value); }
			public override void WriteLine(string value) { a.WriteLine(value); b.WriteLine(value); }
			public override void Flush() { a.Flush(); b.Flush(); }
		}
	}
}
