// Stand-in for the game's work top prefab (Unity is not available here): WorkTopView at the root, filled
// with placeholders as any prefab data, plus what placeholders cannot guess: the boost item buttons
// (boostItem1..3, one for each boost item of the server's master) in BoostItemView's serialized list.
using System.Collections.Generic;
using System.Reflection;
using Game.Bacon.View;
using Game.Bacon.View.Work;
using UnityEngine;
using UnityEngine.StandIn;

namespace StandIn.Player
{
	public static class WorkPrefabs
	{
		public static void AddBoostItemButtons(GameObject workTop)
		{
			var view = workTop.GetComponent<WorkTopView>().boostItemView;
			var buttons = (List<BoostItemButton>)typeof(BoostItemView).GetField("_buttons", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(view);
			for (int i = 1; i <= 3; i++)
			{
				var button = Runtime.BuildPrefab("boostItem" + i, typeof(BoostItemButton));
				button.transform.SetParent(view.transform, false);
				buttons.Add(button.GetComponent<BoostItemButton>());
			}
		}
	}
}
