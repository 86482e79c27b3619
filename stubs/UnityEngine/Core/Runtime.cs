// Stand-in for the Unity player's main loop (Unity is not available here): the scene of live objects,
// the frame (Start, Update, coroutines, LateUpdate, OnGUI, end of frame), frame pacing on the real
// clock, scene loading from builder actions, and the blank placeholders for undescribed scene data.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine.StandIn
{
	public static class Runtime
	{
		static readonly List<GameObject> s_roots = new List<GameObject>();
		static readonly List<KeyValuePair<Object, float>> s_destroyQueue = new List<KeyValuePair<Object, float>>();

		sealed class PendingLoad { public string name; public bool additive; public AsyncOperation op; }
		static readonly List<PendingLoad> s_loads = new List<PendingLoad>();
		static float s_frameStart;

		/// <summary>Scene name -> the action that builds it.</summary>
		public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		/// <summary>Resources.Load hook: path -> prefab (an asset GameObject, see BuildPrefab) or null.</summary>
		public static Func<string, Object> prefabProvider;
		/// <summary>Backing store of Application.targetFrameRate; -1 or 0: no pacing beyond a 1 ms pause.</summary>
		public static int targetFrameRate = 60;
		/// <summary>Name of the last scene loaded (not additively).</summary>
		public static string loadedScene { get; private set; }

		/// <summary>Hooks for the stand-ins that run every frame (tweens ...): after the scripts' Update / LateUpdate.</summary>
		public static event Action onUpdate;
		public static event Action onLateUpdate;
		/// <summary>Raised by Reset, after the world is cleared.</summary>
		public static event Action onReset;

		// ---- the world ----

		internal static void Register(GameObject go) { s_roots.Add(go); }

		internal static void Unregister(GameObject go) { s_roots.Remove(go); }

		internal static void RootsChanged(Transform t)
		{
			var go = t.m_gameObject;
			s_roots.Remove(go);
			if (t.m_parent == null && !go.m_destroyed) s_roots.Add(go);
		}

		internal static int RootIndex(Transform t)
		{
			int i = 0;
			foreach (var go in s_roots)
			{
				if (go.m_isAsset) continue;
				if (go.m_transform == t) return i;
				i++;
			}
			return -1;
		}

		/// <summary>The root objects of the scene (prefab templates excluded), inactive ones too.</summary>
		public static IEnumerable<GameObject> RootObjects()
		{
			foreach (var go in s_roots.ToArray())
				if (!go.m_isAsset && !go.m_destroyed) yield return go;
		}

		/// <summary>Every object of the scene, in hierarchy order, inactive ones too.</summary>
		public static IEnumerable<GameObject> AllGameObjects()
		{
			foreach (var root in RootObjects())
				foreach (var go in root.Walk(true))
					yield return go;
		}

		/// <summary>Destroys everything and starts a fresh world (tests).</summary>
		public static void Reset()
		{
			foreach (var go in s_roots.ToArray()) DestroyNow(go);
			s_roots.Clear();
			s_destroyQueue.Clear();
			s_loads.Clear();
			Lifecycle.Reset();
			Coroutines.Reset();
			Gui.Reset();
			Time.Reset();
			targetFrameRate = 60;
			loadedScene = null;
			if (onReset != null) onReset();
		}

		// ---- the frame ----

		/// <summary>Runs one frame.</summary>
		public static void Frame()
		{
			s_frameStart = Time.realtimeSinceStartup;
			Time.BeginFrame();
			Lifecycle.StartPass();
			Lifecycle.Pass("Update");
			Hook(onUpdate);
			Coroutines.Tick();
			Lifecycle.Pass("LateUpdate");
			Hook(onLateUpdate);
			Gui.BeginPass();
			Lifecycle.Pass("OnGUI");
			Gui.EndPass();
			Coroutines.EndOfFrame();
			ProcessDestroys();
			ApplyLoads();
		}

		static void Hook(Action hook)
		{
			if (hook == null) return;
			try { hook(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		/// <summary>Waits out the rest of the current frame's time slot (Application.targetFrameRate).</summary>
		public static void Pace()
		{
			if (targetFrameRate <= 0) { Thread.Sleep(1); return; }
			float wait = s_frameStart + 1f / targetFrameRate - Time.realtimeSinceStartup;
			Thread.Sleep(wait > 0f ? (int)Math.Ceiling(wait * 1000f) : 0);
		}

		/// <summary>Runs paced frames for that many real seconds (at least one frame).</summary>
		public static void RunFor(float seconds)
		{
			float end = Time.realtimeSinceStartup + seconds;
			do { Frame(); Pace(); } while (Time.realtimeSinceStartup < end);
		}

		/// <summary>Runs paced frames until done() is true (checked before each frame) or the time is out.</summary>
		public static bool RunUntil(Func<bool> done, float timeoutSeconds)
		{
			float end = Time.realtimeSinceStartup + timeoutSeconds;
			while (!done())
			{
				if (Time.realtimeSinceStartup >= end) return false;
				Frame();
				Pace();
			}
			return true;
		}

		/// <summary>Calls a message (e.g. OnApplicationPause(bool), OnApplicationQuit) on every awoken script.</summary>
		public static void SendToAll(string message, object arg)
		{
			foreach (var mb in Lifecycle.s_behaviours.ToArray())
				if (!mb.m_destroyed) Messages.Call(mb, message, arg, false);
		}

		// ---- destruction ----

		internal static void QueueDestroy(Object obj, float delay)
		{
			s_destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, delay)));
		}

		internal static void DestroyNow(Object obj)
		{
			if (!obj.m_destroyed) obj.DestroyInternal();
		}

		static void ProcessDestroys()
		{
			foreach (var entry in s_destroyQueue.ToArray())
			{
				if (entry.Value > Time.time) continue;
				s_destroyQueue.Remove(entry);
				try { DestroyNow(entry.Key); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}

		// ---- scenes ----

		/// <summary>Loads a scene at the end of the frame; not additive: every root object not kept by DontDestroyOnLoad goes first.</summary>
		public static void LoadScene(string name, bool additive)
		{
			s_loads.Add(new PendingLoad { name = name, additive = additive });
		}

		/// <summary>Like LoadScene; the operation is done once the scene is built (held while allowSceneActivation is false).</summary>
		public static AsyncOperation LoadSceneAsync(string name, bool additive)
		{
			var op = new AsyncOperation();
			s_loads.Add(new PendingLoad { name = name, additive = additive, op = op });
			return op;
		}

		static void ApplyLoads()
		{
			while (s_loads.Count > 0)
			{
				var load = s_loads[0];
				if (load.op != null && !load.op.allowSceneActivation) { load.op.m_progress = 0.9f; return; }
				s_loads.RemoveAt(0);
				BuildScene(load.name, load.additive);
				if (load.op != null) { load.op.m_progress = 1f; load.op.m_isDone = true; }
			}
		}

		static void BuildScene(string name, bool additive)
		{
			Action builder;
			if (name == null || !scenes.TryGetValue(name, out builder))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			if (!additive)
			{
				foreach (var go in RootObjects())
					if (!go.m_dontDestroyOnLoad)
						try { DestroyNow(go); } catch (Exception e) { Debug.LogException(e); }
				loadedScene = name;
			}
			try { builder(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		// ---- placeholders and objects from data ----

		/// <summary>A blank placeholder GameObject in the scene (active, at the root).</summary>
		public static GameObject Placeholder(string name)
		{
			var go = new GameObject(name);
			go.m_isPlaceholder = true;
			return go;
		}

		/// <summary>A blank placeholder prefab: a template outside the scene (Resources.Load of a missing prefab).</summary>
		public static GameObject AssetPlaceholder(string name) { return BuildPrefab(name); }

		/// <summary>Marks a component as created from data and fills its null serialized references with placeholders.</summary>
		public static void FillPlaceholders(Component c, int depth)
		{
			if (c == null) return;
			c.m_fromData = true;
			Placeholders.Fill(c, depth);
		}

		/// <summary>Creates the object at a path such as "/Game/Title" (missing parents become placeholders), adds the
		/// components as from scene data (placeholders filled), then activates it, so Awake runs after the filling.</summary>
		public static GameObject BuildObject(string path, params Type[] components) { return BuildObject(path, true, null, components); }

		/// <summary>As BuildObject; `configure` (e.g. setting scenePath) runs after the filling, before Awake.</summary>
		public static GameObject BuildObject(string path, Action<GameObject> configure, params Type[] components) { return BuildObject(path, true, configure, components); }

		/// <summary>As BuildObject; an object built inactive wakes when it is first activated.</summary>
		public static GameObject BuildObject(string path, bool active, params Type[] components) { return BuildObject(path, active, null, components); }

		static GameObject BuildObject(string path, bool active, Action<GameObject> configure, Type[] components)
		{
			var parts = path.Trim('/').Split('/');
			Transform parent = null;
			for (int i = 0; i < parts.Length - 1; i++)
			{
				Transform next = parent != null ? parent.Find(parts[i]) : null;
				if (parent == null)
					foreach (var root in RootObjects())
						if (root.name == parts[i]) { next = root.m_transform; break; }
				if (next == null)
				{
					next = Placeholder(parts[i]).transform;
					next.SetParent(parent, false);
				}
				parent = next;
			}
			var go = new GameObject(parts[parts.Length - 1]);
			go.m_isPlaceholder = true;
			go.m_activeSelf = false;
			go.m_transform.SetParent(parent, false);
			AddFromData(go, components);
			if (configure != null) configure(go);
			go.SetActive(active);
			return go;
		}

		/// <summary>A prefab template (outside the scene, no lifecycle) holding the components as from prefab data;
		/// Instantiate of it gives a live clone that wakes.</summary>
		public static GameObject BuildPrefab(string name, params Type[] components)
		{
			var go = new GameObject(name);
			go.m_isPlaceholder = true;
			go.m_isAsset = true;
			AddFromData(go, components);
			return go;
		}

		/// <summary>Adds the components to an inactive object, then fills them (so they can point at each other).</summary>
		static void AddFromData(GameObject go, Type[] components)
		{
			foreach (var t in components) Lifecycle.Add(go, t, -1);
			foreach (var c in go.m_components.ToArray())
				if (!(c is Transform)) FillPlaceholders(c, Placeholders.BlankDepth);
		}

		/// <summary>True for a blank placeholder object.</summary>
		public static bool IsPlaceholder(GameObject go) { return go != null && go.m_isPlaceholder; }

		// ---- IMGUI ----

		/// <summary>The IMGUI button with this label is pressed at the next OnGUI pass.</summary>
		public static void PressGuiButton(string label) { Gui.s_pending = label; }

		/// <summary>Labels of the IMGUI buttons drawn in the last OnGUI pass.</summary>
		public static IList<string> GuiButtons() { return Gui.s_lastButtons.AsReadOnly(); }
	}
}
