// Part of the Unity stand-in (Unity is not available here): the blank stand-ins for art that does not
// exist here (a prefab, texture, sound, material ... that Resources.Load or an asset bundle would
// give). A GameObject is a blank placeholder prefab, a component is the blank component of such a
// placeholder, and any other engine object is a fresh instance of its type with nothing in it.
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
	internal static class BlankAssets
	{
		/// <summary>A blank placeholder prefab (not part of the scene; Instantiate gives a live copy).</summary>
		internal static GameObject Prefab(string name)
		{
			return Runtime.AssetPlaceholder(name);
		}

		/// <summary>
		/// A blank asset of the wanted type (GameObject when type is null or Object); null for a
		/// TextAsset, whose content cannot be made up, and for types that cannot be built.
		/// </summary>
		internal static Object Make(Type type, string name)
		{
			if (type == null || type == typeof(Object) || type == typeof(GameObject)) return Prefab(name);
			if (!typeof(Object).IsAssignableFrom(type) || typeof(TextAsset).IsAssignableFrom(type)) return null;
			if (typeof(Component).IsAssignableFrom(type))
			{
				if (type.IsAbstract || type.IsInterface) return null;
				return Prefab(name).GetComponent(type);
			}
			if (type == typeof(Texture)) type = typeof(Texture2D);
			if (type.IsAbstract) return null;
			var made = Placeholders.BlankAsset(type, name) ?? Construct(type);
			if (made != null) made.name = name;
			return made;
		}

		/// <summary>Builds an instance through its simplest constructor, with default arguments (1 for sizes).</summary>
		static Object Construct(Type type)
		{
			var ctors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.OrderBy(c => c.GetParameters().Length);
			foreach (var ctor in ctors)
			{
				var parameters = ctor.GetParameters();
				var args = new object[parameters.Length];
				for (int i = 0; i < parameters.Length; i++)
				{
					var p = parameters[i].ParameterType;
					if (p == typeof(int)) args[i] = 1;
					else if (p.IsValueType) args[i] = Activator.CreateInstance(p);
					else args[i] = null;
				}
				try { return (Object)ctor.Invoke(args); }
				catch (TargetInvocationException) { }
			}
			return null;
		}

		/// <summary>The last segment of a path or URL, without query and without extension when asked.</summary>
		internal static string FileName(string path, bool dropExtension)
		{
			if (path == null) return string.Empty;
			int q = path.IndexOfAny(new[] { '?', '#' });
			if (q >= 0) path = path.Substring(0, q);
			path = path.TrimEnd('/', '\\');
			int slash = path.LastIndexOfAny(new[] { '/', '\\' });
			string file = slash >= 0 ? path.Substring(slash + 1) : path;
			if (dropExtension)
			{
				int dot = file.LastIndexOf('.');
				if (dot > 0) file = file.Substring(0, dot);
			}
			return Uri.UnescapeDataString(file);
		}
	}
}
