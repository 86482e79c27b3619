// Stand-in for Unity's Object.Instantiate (Unity is not available here): clones a GameObject tree with
// its components. Serialized fields of game scripts (and every field of the stand-ins' own components)
// are copied; references to objects inside the cloned tree are re-pointed to their clones, also inside
// arrays, List<T> and [Serializable] classes, which are copied as Unity copies serialized data.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine.StandIn
{
	internal static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Assembly s_standIns = typeof(Object).Assembly;
		static readonly MethodInfo s_memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		sealed class RefComparer : IEqualityComparer<object>
		{
			public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
			public int GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
		}

		internal static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject;
			if (source == null && original is Component) source = ((Component)original).gameObject;
			if (source == null)
			{
				var copy = original.CloneSelf();
				copy.name = original.name + "(Clone)";
				return copy;
			}

			var map = new Dictionary<object, object>(new RefComparer());
			var pairs = new List<KeyValuePair<Component, Component>>();
			var root = CloneTree(source, map, pairs);   // still flagged as an asset: inactive while fields are copied
			foreach (var pair in pairs) CopyFields(pair.Key, pair.Value, map);
			root.name = source.name + "(Clone)";
			root.m_isClone = true;

			var t = root.m_transform;
			if (parent != null)
			{
				t.m_parent = parent;
				parent.m_children.Add(t);
				Runtime.RootsChanged(t);
			}
			if (placed) { t.position = position; t.rotation = rotation; }
			root.m_isAsset = false;
			Lifecycle.HierarchyChanged(root, false);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var go = new GameObject(src.name);
			go.m_isAsset = true;
			go.m_activeSelf = src.m_activeSelf;
			go.layer = src.layer;
			go.tag = src.tag;
			go.m_isPlaceholder = src.m_isPlaceholder;
			map[src] = go;
			var st = src.m_transform;
			var t = go.m_transform;
			map[st] = t;
			t.localPosition = st.localPosition;
			t.localRotation = st.localRotation;
			t.localScale = st.localScale;
			foreach (var c in src.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				Component nc;
				try { nc = (Component)Activator.CreateInstance(c.GetType(), true); }
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException); continue; }
				nc.m_gameObject = go;
				nc.m_fromData = c.m_fromData;
				go.m_components.Add(nc);
				var b = c as Behaviour;
				if (b != null) ((Behaviour)nc).enabled = b.enabled;
				map[c] = nc;
				pairs.Add(new KeyValuePair<Component, Component>(c, nc));
			}
			foreach (var child in st.m_children)
			{
				if (child.m_destroyed) continue;
				var cgo = CloneTree(child.m_gameObject, map, pairs);
				cgo.m_isAsset = false;
				cgo.m_transform.m_parent = t;
				t.m_children.Add(cgo.m_transform);
				Runtime.RootsChanged(cgo.m_transform);
			}
			return go;
		}

		static bool IsCoreType(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform);
		}

		static void CopyFields(Component from, Component to, Dictionary<object, object> map)
		{
			for (var t = from.GetType(); t != null && !IsCoreType(t) && t != typeof(object); t = t.BaseType)
			{
				bool standIn = t.Assembly == s_standIns;
				foreach (var f in t.GetFields(Fields))
				{
					if (f.IsStatic || f.IsLiteral || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (!standIn && (!Placeholders.IsSerialized(f) || !IsSerializableType(f.FieldType))) continue;
					f.SetValue(to, Remap(f.GetValue(from), map, 0));
				}
			}
		}

		/// <summary>Types Unity serializes: primitives, enums, strings, engine objects and values, arrays/lists of them, [Serializable] types.</summary>
		static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
			if (t.IsInterface || t.IsAbstract || t.IsGenericType || typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t.IsValueType && t.Assembly == s_standIns) return true;   // Vector3, Color, Rect ...
			return t.IsDefined(typeof(SerializableAttribute), false) && (t.Namespace == null || !t.Namespace.StartsWith("System", StringComparison.Ordinal));
		}

		static object Remap(object value, Dictionary<object, object> map, int depth)
		{
			if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum) return value;
			object mapped;
			if (map.TryGetValue(value, out mapped)) return mapped;
			// A struct value is handed back unchanged, so Object references inside a game's
			// [Serializable] struct still point into the source tree; Unity re-points those as it
			// does other serialized data.
			if (value is Object || value.GetType().IsValueType || depth > 8) return value;

			var array = value as Array;
			if (array != null)
			{
				if (array.Rank != 1) return value;
				var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				map[value] = copy;
				for (int i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), map, depth + 1), i);
				return copy;
			}
			var type = value.GetType();
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(type);
				map[value] = list;
				foreach (var item in (IList)value) list.Add(Remap(item, map, depth + 1));
				return list;
			}
			if (type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type)
				&& (type.Namespace == null || !type.Namespace.StartsWith("System", StringComparison.Ordinal)))
			{
				// Every field of the copied class is carried over, [NonSerialized] ones too. The
				// map keeps one copy per source instance, so shared references stay shared. Unity
				// instead serializes such classes by value: each field gets its own copy, and
				// non-serialized fields are left at their defaults.
				var copy = s_memberwiseClone.Invoke(value, null);
				map[value] = copy;
				for (var t = type; t != null && t != typeof(object); t = t.BaseType)
					foreach (var f in t.GetFields(Fields))
						if (!f.IsStatic && !f.IsLiteral) f.SetValue(copy, Remap(f.GetValue(value), map, depth + 1));
				return copy;
			}
			return value;
		}
	}
}
