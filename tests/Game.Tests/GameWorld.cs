using System;
using System.Linq;
using System.Reflection;
using Engine.Common;
using Engine.Platform.Unity;
using Game.Bacon.Puzzle.Common;
using StandIn.Player;

namespace Game.Tests
{
	/// <summary>A fresh start of the game inside the test process: the stand-in's world is reset by the player, and
	/// the game's own static state (singletons, "initialized" flags, static events, references to objects of the
	/// old world, the settings in Constants) is cleared, as a new process would have it. A fresh start has no
	/// PlayerPrefs and a server stand-in with no users unless keepUser (a second start of the same install).</summary>
	public static class GameWorld
	{
		static readonly Type[] singletonBases = { typeof(Singleton<>), typeof(SingletonBehaviour<>), typeof(PuzzleManager<>) };
		static readonly string[] stateNames = { "_instance", "_initialized", "_uiStack", "Cookie" };

		public static void Boot(string scene, bool keepUser = false)
		{
			UnityEngine.StandIn.Runtime.Reset();   // the old world's OnDestroy handlers run before the statics are cleared
			if (!keepUser)
			{
				UnityEngine.PlayerPrefs.DeleteAll();
				System.IO.File.Delete(PlayerHost.usersFile);
			}
			foreach (var type in typeof(GameInstance).Assembly.GetTypes())
			{
				if (type.ContainsGenericParameters) continue;
				Clear(type);
				foreach (var definition in singletonBases)
				{
					Type closed;
					try { closed = definition.MakeGenericType(type); }
					catch (ArgumentException) { continue; }
					Clear(closed);
				}
			}
			typeof(GameInstance).Assembly.GetType("Game.Constants").TypeInitializer.Invoke(null, null);
			PlayerHost.Boot(scene);
		}

		static void Clear(Type type)
		{
			const BindingFlags statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			foreach (var field in type.GetFields(statics).Where(f => !f.IsLiteral && !f.IsInitOnly))
				if (stateNames.Contains(field.Name) || typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType) || field.Name.Contains("<Cookie>")
					|| type.GetEvent(field.Name, statics) != null)
					field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
		}
	}
}
