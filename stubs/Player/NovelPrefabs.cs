// Stand-in for the game's novel player prefabs (Unity is not available here): the interpreter at the
// root, filled with placeholders as any prefab data, plus the two things the code finds in the prefab by
// name or by place, which placeholders cannot guess: the choice item templates "Item" and "Stamp" that
// ChoiceView looks up by object name, and the typewriter of the message window, which types on the
// window's message label. The novel hosts (StoryView, NovelDebugLoad) get these prefabs in their
// normalSrc, lineSrc and romanceSrc, as their scene or prefab data gives them; NovelDebug gets a drama
// interpreter in its scene and, as its scripts, the server stand-in's define and normal episode.
using System;
using System.IO;
using System.Reflection;
using Game.Bacon.Novel;
using Game.Bacon.Novel.Drama;
using Game.Bacon.Novel.Line;
using UnityEngine;
using UnityEngine.StandIn;

namespace StandIn.Player
{
	public static class NovelPrefabs
	{
		/// <summary>A prefab holding the interpreter: DramaInterpreter (normal and romance episodes) or
		/// LineInterpreter (line episodes).</summary>
		public static GameObject Build(string name, Type interpreter)
		{
			var prefab = Runtime.BuildPrefab(name, interpreter);
			var choice = prefab.GetComponentInChildren<ChoiceView>(true);
			foreach (var item in new[] { "Item", "Stamp" })
				Runtime.BuildPrefab(item, typeof(ChoiceItemView)).transform.SetParent(choice.transform, false);
			if (interpreter != typeof(DramaInterpreter)) return prefab;
			const BindingFlags fields = BindingFlags.Instance | BindingFlags.NonPublic;
			var text = prefab.GetComponentInChildren<WindowTextView>(true);
			var typing = (Component)typeof(WindowTextView).GetField("_typing", fields).GetValue(text);
			typeof(WindowTextView).GetField("_message", fields).SetValue(text, typing.GetComponent<UILabel>());
			return prefab;
		}

		/// <summary>Sets the host's normalSrc, lineSrc and romanceSrc to novel prefabs (in place of the blanks filled in).</summary>
		public static void Assign(Component host)
		{
			foreach (var src in new[] { "normalSrc", "lineSrc", "romanceSrc" })
			{
				var field = host.GetType().GetField(src, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				var blank = (Component)field.GetValue(host);
				if (blank != null) UnityEngine.Object.DestroyImmediate(blank.gameObject);
				var type = src == "lineSrc" ? typeof(LineInterpreter) : typeof(DramaInterpreter);
				field.SetValue(host, Build(src, type).GetComponent<NovelBaseInterpreter>());
			}
		}

		/// <summary>Sets NovelDebug's novel (in place of the blank filled in) and its define and scenario.</summary>
		public static void AssignScripts(NovelDebug debug)
		{
			UnityEngine.Object.DestroyImmediate(debug.novel.gameObject);
			debug.novel = UnityEngine.Object.Instantiate(Build("novel", typeof(DramaInterpreter))).GetComponent<NovelBaseInterpreter>();
			debug.novel.transform.SetParent(debug.transform.parent, false);
			debug.define = Scenario("define");
			debug.scenario = Scenario("main/haruto_01_01");
		}

		static TextAsset Scenario(string name)
		{
			return new TextAsset(name, File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "ServerData", "Scenario", name + ".txt")));
		}
	}
}
