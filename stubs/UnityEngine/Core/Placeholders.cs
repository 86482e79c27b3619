// Stand-in for what Unity's scene and prefab data would provide (Unity is not available here): the
// serialized references of a component built "from data" that no data describes get blank
// placeholders (see PLAN.md): a GameObject, a component on a child placeholder, a blank asset, an
// empty list; serialized strings are "" as Unity deserializes them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
	internal static class Placeholders
	{
		internal const int BlankDepth = 4;

		static readonly Assembly s_standIns = typeof(Object).Assembly;

		/// <summary>True for a concrete component type that a placeholder may add as a blank.</summary>
		internal static bool CanBlank(Type t)
		{
			return typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface && !t.ContainsGenericParameters
				&& t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform);
		}

		/// <summary>What a placeholder adds for GetComponent&lt;T&gt;: T when it can be blank; for an interface, the one
		/// component type of its assembly that implements it (the only thing data can hold there); else null.</summary>
		internal static Type BlankType(Type t)
		{
			if (!t.IsInterface) return CanBlank(t) ? t : null;
			var types = Array.FindAll(t.Assembly.GetTypes(), c => t.IsAssignableFrom(c) && CanBlank(c));
			return types.Length == 1 ? types[0] : null;
		}

		internal static Component AddBlank(GameObject go, Type t, int depth)
		{
			return Lifecycle.Add(go, t, depth);
		}

		/// <summary>The serialized fields of a game type: public or [SerializeField], not static/readonly/[NonSerialized].
		/// Fields declared by the stand-ins themselves (engine state, not scene data) are left out, but for a widget's
		/// material (NGUI's UITexture.mMat), which prefab data sets.</summary>
		internal static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (var t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (IsSerialized(f) && (t.Assembly != s_standIns || f.FieldType == typeof(Material))) yield return f;
		}

		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			return f.IsPublic || HasAttribute(f, "SerializeField");
		}

		internal static bool HasAttribute(MemberInfo m, string name)
		{
			foreach (var a in m.GetCustomAttributes(true))
				if (a.GetType().Name == name || a.GetType().Name == name + "Attribute") return true;
			return false;
		}

		static bool IsPlainSerializable(Type t)
		{
			return t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
				&& t.IsDefined(typeof(SerializableAttribute), false) && t.Namespace != null && !t.Namespace.StartsWith("System", StringComparison.Ordinal)
				&& t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
		}

		/// <summary>Fills the null serialized fields of a component built from data (depth: levels of blanks below it).</summary>
		internal static void Fill(Component c, int depth)
		{
			if (c == null || depth <= 0) return;
			FillObject(c, c, depth);
		}

		static void FillObject(object target, Component self, int depth)
		{
			foreach (var f in SerializedFields(target.GetType()))
			{
				if (f.GetValue(target) != null) continue;
				object value = Make(f.FieldType, f.Name, self, depth, HasAttribute(f, "HideInInspector"));
				if (value != null) f.SetValue(target, value);
			}
		}

		static object Make(Type t, string name, Component self, int depth, bool hidden)
		{
			var owner = self.gameObject;
			if (t == typeof(string)) return "";
			if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
			if (typeof(Object).IsAssignableFrom(t))
			{
				if (hidden) return null;   // not settable in the editor: null in real data too
				if (t == typeof(GameObject)) return Child(owner, name);
				if (t == typeof(Transform)) return Child(owner, name).transform;
				if (typeof(Component).IsAssignableFrom(t))
				{
					// a component of that type beside this one (as data would point to), else a blank on a child
					foreach (var other in owner.m_components)
						if (other != self && !other.m_destroyed && !(other is Transform) && t.IsInstanceOfType(other)) return other;
					return CanBlank(t) ? AddBlank(Child(owner, name), t, depth - 1) : null;
				}
				return BlankAsset(t, name);
			}
			if (IsPlainSerializable(t) && depth > 1)
			{
				var obj = Activator.CreateInstance(t, true);
				FillObject(obj, self, depth - 1);
				return obj;
			}
			return null;
		}

		static GameObject Child(GameObject owner, string name)
		{
			var go = Runtime.Placeholder(name);
			if (owner != null) go.transform.SetParent(owner.transform, false);
			if (owner != null) go.layer = owner.layer;   // data below an object shares its layer
			return go;
		}

		/// <summary>A blank non-component engine object (Texture, AudioClip, Material ...) or null when it cannot be made.</summary>
		internal static Object BlankAsset(Type t, string name)
		{
			if (t.IsAbstract || t == typeof(Object)) return null;
			if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
			try
			{
				var o = (Object)Activator.CreateInstance(t, true);
				o.name = name;
				return o;
			}
			catch (TargetInvocationException) { return null; }
		}
	}
}
