// Stand-in for the game's Unity scenes (Unity is not available here): the player knows, for each scene
// the game loads by name, only which root components stand at which object paths; placeholders fill
// the rest (see PLAN.md). A name that is no scene but a MonoBehaviour type of the game (a debug
// component such as `elranix_test`) loads as a scene holding just that component.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;

namespace StandIn.Player
{
	public static class Scenes
	{
		/// <summary>Adds the game's scenes to Runtime.scenes.</summary>
		public static void Register()
		{
		}

		/// <summary>When `name` is not in the table but names a MonoBehaviour type of the game, registers a scene
		/// holding just that component (on an object of that name, built as from scene data). True when it did.</summary>
		public static bool AddComponentScene(string name)
		{
			if (string.IsNullOrEmpty(name) || Runtime.scenes.ContainsKey(name)) return false;
			Type type = FindGameBehaviour(name);
			if (type == null) return false;
			Runtime.scenes[name] = () => Runtime.BuildObject("/" + name, type);
			return true;
		}

		static Type FindGameBehaviour(string name)
		{
			var entry = Assembly.GetEntryAssembly();
			if (entry != null)
				foreach (var reference in entry.GetReferencedAssemblies())
					try { Assembly.Load(reference); } catch (Exception) { }
			try { Assembly.Load("Game"); } catch (Exception) { }
			var standIns = typeof(MonoBehaviour).Assembly;
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (assembly == standIns || assembly.IsDynamic) continue;
				Type[] types;
				try { types = assembly.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (var t in types)
					if (t != null && t.Name == name && !t.IsAbstract && !t.ContainsGenericParameters && typeof(MonoBehaviour).IsAssignableFrom(t))
						return t;
			}
			return null;
		}
	}
}
