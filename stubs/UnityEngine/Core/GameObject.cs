// Stand-in for UnityEngine.GameObject (Unity is not available here): a named node holding a Transform
// and components, with active state, component queries, messages and the blank-placeholder rule
// (a placeholder answers GetComponent<T> for a concrete component type, or an interface that one component
// type of the game implements, by adding a blank of it).
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal Transform m_transform;
		internal bool m_activeSelf = true;
		internal bool m_isPlaceholder;
		internal bool m_dontDestroyOnLoad;
		internal bool m_isAsset;      // root of a prefab template: not part of the scene, no lifecycle
		internal bool m_isClone;      // root of an Instantiate copy
		string m_tag = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, null) { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			Runtime.Register(this);
			if (components != null)
				foreach (var t in components) AddComponent(t);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any int is kept here, unlike Unity, which logs an error for a layer outside 0 to 31.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted here, unlike Unity, which throws for a tag not defined in the
		/// project's tag settings.
		/// </summary>
		public string tag { get { return m_tag; } set { m_tag = value ?? "Untagged"; } }
		public bool CompareTag(string tag) { return m_tag == tag; }

		public bool activeSelf { get { return m_activeSelf; } }

		public bool activeInHierarchy { get { return activeInTree && !m_transform.root.m_gameObject.m_isAsset; } }

		/// <summary>Active itself and all its parents (prefab templates count too: their queries still answer).</summary>
		internal bool activeInTree
		{
			get
			{
				if (m_destroyed || !m_activeSelf) return false;
				var p = m_transform.m_parent;
				return p == null || p.m_gameObject.activeInTree;
			}
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value || m_destroyed) return;
			bool before = activeInHierarchy;
			m_activeSelf = value;
			Lifecycle.HierarchyChanged(this, before);
		}

		// ---- components ----

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType) { return Lifecycle.Add(this, componentType, -1); }

		public T GetComponent<T>()
		{
			foreach (var c in m_components)
				if (!c.m_destroyed && c is T) return (T)(object)c;
			Type blank = m_isPlaceholder ? Placeholders.BlankType(typeof(T)) : null;
			if (blank != null)
				return (T)(object)Placeholders.AddBlank(this, blank, Placeholders.BlankDepth);
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (var c in m_components)
				if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
			if (m_isPlaceholder && Placeholders.CanBlank(type))
				return Placeholders.AddBlank(this, type, Placeholders.BlankDepth);
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (var c in m_components)
				if (!c.m_destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (var c in m_components)
				if (!c.m_destroyed && c is T) list.Add((T)(object)c);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			foreach (var go in Walk(includeInactive))
				foreach (var c in go.m_components)
					if (!c.m_destroyed && c is T) return (T)(object)c;
			Type blank = m_isPlaceholder ? Placeholders.BlankType(typeof(T)) : null;
			if (blank != null)
				return (T)(object)Placeholders.AddBlank(this, blank, Placeholders.BlankDepth);
			return default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			foreach (var go in Walk(includeInactive))
				foreach (var c in go.m_components)
					if (!c.m_destroyed && c is T) list.Add((T)(object)c);
			return list.ToArray();
		}

		public T GetComponentInParent<T>()
		{
			for (var t = m_transform; t != null; t = t.m_parent)
			{
				if (!t.m_gameObject.activeInTree) continue;
				foreach (var c in t.m_gameObject.m_components)
					if (!c.m_destroyed && c is T) return (T)(object)c;
			}
			return default(T);
		}

		/// <summary>This object and its descendants, depth first (inactive ones only when asked).</summary>
		internal IEnumerable<GameObject> Walk(bool includeInactive)
		{
			if (m_destroyed || (!includeInactive && !activeInTree)) yield break;
			yield return this;
			foreach (var child in m_transform.m_children.ToArray())
				foreach (var go in child.m_gameObject.Walk(includeInactive))
					yield return go;
		}

		// ---- messages ----

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Messages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool any = false;
			foreach (var go in Walk(false)) any |= Messages.Send(go, methodName, parameter);
			if (!any && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool any = false;
			for (var t = m_transform; t != null; t = t.m_parent) any |= Messages.Send(t.m_gameObject, methodName, value);
			if (!any && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!");
		}

		// ---- finders ----

		/// <summary>Finds an active object by name, or by path ("a/b", "/root/child").</summary>
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			if (name.IndexOf('/') >= 0)
			{
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string rootName = slash < 0 ? path : path.Substring(0, slash);
				foreach (var go in Runtime.AllGameObjects())
				{
					if (go.m_transform.m_parent != null || go.name != rootName || !go.activeInHierarchy) continue;
					var t = slash < 0 ? go.m_transform : go.m_transform.Find(path.Substring(slash + 1));
					if (t != null && t.m_gameObject.activeInHierarchy) return t.m_gameObject;
				}
				if (name[0] == '/') return null;
			}
			foreach (var go in Runtime.AllGameObjects())
				if (go.name == name && go.activeInHierarchy) return go;
			if (name.IndexOf('/') > 0)
				foreach (var go in Runtime.AllGameObjects())
					if (go.activeInHierarchy && PathEndsWith(go.m_transform, name)) return go;
			return null;
		}

		static bool PathEndsWith(Transform t, string path)
		{
			var parts = path.Split('/');
			for (int i = parts.Length - 1; i >= 0; i--, t = t.m_parent)
				if (t == null || t.name != parts[i]) return false;
			return true;
		}

		internal override void DestroyInternal() { Lifecycle.DestroyGameObject(this); }
	}
}
