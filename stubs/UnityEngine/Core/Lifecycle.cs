// Stand-in for the Unity engine's script lifecycle (Unity is not available here): adding, activating,
// enabling and destroying components, and the message methods (Awake, OnEnable, Start, Update ...,
// SendMessage targets) found by reflection, public or private, the most-derived declaration first.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
	internal static class Lifecycle
	{
		/// <summary>Every awoken, not yet destroyed MonoBehaviour, in the order they woke.</summary>
		internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();

		internal static void Reset() { s_behaviours.Clear(); }

		/// <summary>AddComponent. fillDepth >= 0: the component comes from data and its null serialized references get
		/// placeholders that many levels deep; -1: game code adds it and it keeps Unity's nulls.</summary>
		internal static Component Add(GameObject go, Type type, int fillDepth)
		{
			if (go == null || go.m_destroyed) return null;
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.ContainsGenericParameters)
			{
				Debug.LogError("AddComponent: " + (type == null ? "null" : type.FullName) + " is not a component type that can be added");
				return null;
			}
			if (type == typeof(Transform)) return go.m_transform;
			AddRequired(go, type, fillDepth);

			Component c;
			try { c = (Component)Activator.CreateInstance(type, true); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
			c.m_gameObject = go;
			go.m_components.Add(c);
			if (fillDepth >= 0)
			{
				c.m_fromData = true;
				Placeholders.Fill(c, fillDepth);
			}
			if (go.activeInHierarchy) Activate(c);
			return c;
		}

		/// <summary>[RequireComponent(typeof(X))]: X is added first when missing (abstract X is skipped).</summary>
		static void AddRequired(GameObject go, Type type, int fillDepth)
		{
			foreach (var attr in type.GetCustomAttributes(true))
			{
				if (attr.GetType().Name != "RequireComponent") continue;
				var needed = new List<Type>();
				foreach (var f in attr.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (f.FieldType == typeof(Type)) needed.Add((Type)f.GetValue(attr));
				foreach (var p in attr.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
					if (p.PropertyType == typeof(Type) && p.GetIndexParameters().Length == 0) needed.Add((Type)p.GetValue(attr, null));
				foreach (var t in needed)
					if (t != null && !t.IsAbstract && go.GetComponent(t) == null) Add(go, t, fillDepth);
			}
		}

		/// <summary>Awake (once) and OnEnable for a component of an object active in the hierarchy.</summary>
		internal static void Activate(Component c)
		{
			var mb = c as MonoBehaviour;
			if (mb == null || mb.m_destroyed) return;
			if (!mb.m_awoken)
			{
				mb.m_awoken = true;
				s_behaviours.Add(mb);
				Messages.Invoke(mb, "Awake");
			}
			if (mb.enabled && !mb.m_enabledCalled && !mb.m_destroyed && mb.m_gameObject.activeInHierarchy)
			{
				mb.m_enabledCalled = true;
				Messages.Invoke(mb, "OnEnable");
			}
		}

		static void Deactivate(MonoBehaviour mb)
		{
			if (!mb.m_enabledCalled) return;
			mb.m_enabledCalled = false;
			Messages.Invoke(mb, "OnDisable");
		}

		internal static void EnabledChanged(Behaviour b)
		{
			var mb = b as MonoBehaviour;
			if (mb == null || mb.m_destroyed || mb.m_gameObject == null) return;
			if (mb.enabled && mb.m_gameObject.activeInHierarchy) Activate(mb);
			else if (!mb.enabled) Deactivate(mb);
		}

		/// <summary>After SetActive or a parent change: wakes or disables the subtree if its state changed.</summary>
		internal static void HierarchyChanged(GameObject go, bool wasActive)
		{
			bool now = go.activeInHierarchy;
			if (now == wasActive) return;
			if (now)
			{
				foreach (var g in go.Walk(false))
					foreach (var c in g.m_components.ToArray())
						if (g.activeInHierarchy) Activate(c);
			}
			else
			{
				foreach (var g in go.Walk(true))
					foreach (var c in g.m_components.ToArray())
					{
						var mb = c as MonoBehaviour;
						if (mb == null) continue;
						Coroutines.StopAll(mb);
						Deactivate(mb);
					}
			}
		}

		internal static void DestroyComponent(Component c)
		{
			if (c.m_destroyed) return;
			if (c is Transform && !c.m_gameObject.m_destroyed)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				return;
			}
			var mb = c as MonoBehaviour;
			if (mb != null)
			{
				Coroutines.StopAll(mb);
				Deactivate(mb);
				if (mb.m_awoken) Messages.Invoke(mb, "OnDestroy");
				s_behaviours.Remove(mb);
			}
			if (c.m_gameObject != null) c.m_gameObject.m_components.Remove(c);
			c.m_destroyed = true;
		}

		internal static void DestroyGameObject(GameObject go)
		{
			if (go.m_destroyed) return;
			var tree = new List<GameObject>(go.Walk(true));
			var scripts = new List<MonoBehaviour>();
			foreach (var g in tree)
				foreach (var c in g.m_components)
					if (c is MonoBehaviour) scripts.Add((MonoBehaviour)c);
			foreach (var mb in scripts) { Coroutines.StopAll(mb); Deactivate(mb); }
			foreach (var mb in scripts) if (mb.m_awoken && !mb.m_destroyed) Messages.Invoke(mb, "OnDestroy");

			var t = go.m_transform;
			if (t.m_parent != null) t.m_parent.m_children.Remove(t);
			Runtime.Unregister(go);
			foreach (var g in tree)
			{
				foreach (var c in g.m_components)
				{
					c.m_destroyed = true;
					if (c is MonoBehaviour) s_behaviours.Remove((MonoBehaviour)c);
				}
				g.m_destroyed = true;
			}
		}

		// ---- per-frame passes ----

		internal static void StartPass()
		{
			foreach (var mb in s_behaviours.ToArray())
			{
				if (mb.m_started || !mb.isActiveAndEnabled) continue;
				mb.m_started = true;
				var result = Messages.Invoke(mb, "Start");
				var routine = result as System.Collections.IEnumerator;
				if (routine != null) mb.StartCoroutine(routine);
			}
		}

		/// <summary>Calls a parameterless message (Update, LateUpdate, OnGUI) on every started, active and enabled script.</summary>
		internal static void Pass(string message)
		{
			foreach (var mb in s_behaviours.ToArray())
				if (mb.m_started && mb.isActiveAndEnabled) Messages.Invoke(mb, message);
		}
	}

	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_cache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

		/// <summary>The methods named `name` with 0 or 1 parameter of the most-derived class declaring any.</summary>
		internal static MethodInfo[] Find(Type type, string name)
		{
			Dictionary<string, MethodInfo[]> byName;
			if (!s_cache.TryGetValue(type, out byName)) s_cache[type] = byName = new Dictionary<string, MethodInfo[]>();
			MethodInfo[] found;
			if (byName.TryGetValue(name, out found)) return found;
			found = new MethodInfo[0];
			for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				var list = new List<MethodInfo>();
				foreach (var m in t.GetMethods(Flags))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) list.Add(m);
				if (list.Count > 0) { found = list.ToArray(); break; }
			}
			byName[name] = found;
			return found;
		}

		/// <summary>Calls a lifecycle message with no argument; exceptions are logged.</summary>
		internal static object Invoke(MonoBehaviour mb, string name)
		{
			foreach (var m in Find(mb.GetType(), name))
				if (m.GetParameters().Length == 0) return Run(m, mb, null);
			return null;
		}

		/// <summary>Calls `name` on the target with the argument (when the method takes one). Returns its result.</summary>
		internal static object Call(object target, string name, object arg, bool logMissing)
		{
			MethodInfo m = Pick(Find(target.GetType(), name), arg);
			if (m == null)
			{
				if (logMissing) Debug.LogError(target.GetType().Name + " has no method " + name);
				return null;
			}
			return Run(m, target, arg);
		}

		internal static MethodInfo Pick(MethodInfo[] candidates, object arg)
		{
			MethodInfo none = null, fitting = null, anyOne = null;
			foreach (var m in candidates)
			{
				var ps = m.GetParameters();
				if (ps.Length == 0) { none = none ?? m; continue; }
				anyOne = anyOne ?? m;
				if (arg != null && ps[0].ParameterType.IsInstanceOfType(arg)) fitting = fitting ?? m;
			}
			return arg != null ? fitting ?? none : none ?? anyOne;
		}

		internal static object Run(MethodInfo m, object target, object arg)
		{
			object[] args = null;
			if (m.GetParameters().Length == 1)
			{
				var pt = m.GetParameters()[0].ParameterType;
				args = new[] { arg ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
			}
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (ArgumentException e) { Debug.LogException(e); }
			return null;
		}

		/// <summary>SendMessage: calls the method on every script of the object. True when one had it.</summary>
		internal static bool Send(GameObject go, string name, object arg)
		{
			bool any = false;
			foreach (var c in go.m_components.ToArray())
			{
				var mb = c as MonoBehaviour;
				if (mb == null || mb.m_destroyed) continue;
				var m = Pick(Find(mb.GetType(), name), arg);
				if (m == null) continue;
				any = true;
				Run(m, mb, arg);
			}
			return any;
		}
	}
}
