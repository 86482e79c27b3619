// Stand-in for the few prefab files (Unity's prefab data is not available here) that the general rules get wrong
// (see PLAN.md and Scenes.PrefabRoot): a dialog whose content class is not named after the prefab, a prefab whose
// game code relies on a serialized reference being left empty (a blank placeholder would fill it), a screen whose
// code relies on where an object sits (a blank placeholder sits right below its owner), and a list the code
// indexes (a blank list is empty).
using Game.Bacon.Map;
using Game.Bacon.Novel;
using Game.Bacon.View;
using UnityEngine;
using UnityEngine.StandIn;

namespace StandIn.Player
{
	internal static class PrefabData
	{
		/// <summary>The prefab at the Resources path built from its data, or null when it is not described here.</summary>
		internal static GameObject Build(string path)
		{
			if (path.StartsWith("Prefabs/Novel/PremiereAppeal_", System.StringComparison.Ordinal))
			{
				var appeal = Runtime.BuildPrefab(path.Substring(path.LastIndexOf('/') + 1), typeof(PremiumAppealView));
				var column = appeal.GetComponent<PremiumAppealView>().appealText;   // one label a character of the vertical text
				for (int i = 0; i < 16; i++)
				{
					var cell = Runtime.Placeholder("label" + i);
					cell.transform.SetParent(column.transform, false);
					column.labelList.Add(cell.GetComponent<UILabel>());
				}
				return appeal;
			}
			switch (path)
			{
				case "Prefabs/Dialog/Dialog":   // the frame: its buttons confirm and cancel it
					var frame = Runtime.BuildPrefab("Dialog", typeof(Engine.Platform.Unity.NGUI.Dialog.Dialog)).GetComponent<Engine.Platform.Unity.NGUI.Dialog.Dialog>();
					frame.confirmButton.onClick.Add(new EventDelegate(frame, "Confirm"));
					frame.cancelButton.onClick.Add(new EventDelegate(frame, "Cancel"));
					return frame.gameObject;
				case "Prefabs/Dialog/ItemShort":
					return Runtime.BuildPrefab("ItemShort", typeof(LessUnlockItemDialogContent));
				case "Prefabs/Map/EpisodeNode":
					var node = Runtime.BuildPrefab("EpisodeNode", typeof(EpisodeNodeView), typeof(PathView));
					var links = node.GetComponent<PathView>();
					links.left = links.right = null;   // set by InitPath when the node has such a neighbour
					return node;
				case "Scenes/EpisodeMap":
					var map = Runtime.BuildPrefab("EpisodeMap", typeof(EpisodeMapView));
					var background = Runtime.Placeholder("background").transform;   // the prologue skip removes _bg's parent
					background.SetParent(map.transform, false);
					map.transform.Find("_bg").SetParent(background, false);
					return map;
			}
			return null;
		}
	}
}
