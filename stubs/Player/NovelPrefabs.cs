// Stand-in for the game's novel player prefabs (Unity is not available here): the interpreter at the
// root, filled with placeholders as any prefab data, plus the two things the code finds in the prefab by
// name or by place, which placeholders cannot guess: the choice item templates "Item" and "Stamp" that
// ChoiceView looks up by object name, and the typewriter of the message window, which types on the
// window's message label.
using System;
using System.Reflection;
using Game.Bacon.Novel.Drama;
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
	}
}
