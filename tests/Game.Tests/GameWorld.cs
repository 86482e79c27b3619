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
	/// the game's own static state (singletons, "initialized" flags, references to objects of the old world) is
	/// cleared, as a new process would have it.</summary>
	public static class GameWorld
	{
		static readonly Type[] singletonBases = { typeof(Singleton<>), typeof(SingletonBehaviour<>), typeof(PuzzleManager<>) };
		static readonly string[] stateNames = { "_instance", "_initialized", "_uiStack", "Cookie" };

		public static void Boot(string scene)
		{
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
			PlayerHost.Boot(scene);
		}

		static void Clear(Type type)
		{
			const BindingFlags statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			foreach (var field in type.GetFields(statics).Where(f => !f.IsLiteral && !f.IsInitOnly))
				if (stateNames.Contains(field.Name) || typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType) || field.Name.Contains("<Cookie>"))
					field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
		}
	}
}
