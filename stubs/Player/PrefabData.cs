// Stand-in for the few prefab files (Unity's prefab data is not available here) that the general rules get wrong
// (see PLAN.md and Scenes.PrefabRoot): a dialog whose content class is not named after the prefab, a prefab whose
// game code relies on a serialized reference being left empty (a blank placeholder would fill it), a screen whose
// code relies on where an object sits (a blank placeholder sits right below its owner), and a list the code
// indexes (a blank list is empty), a dialog whose content has its own buttons; and the buttons of the two settings menus, which open their dialogs, the
// cell of AddTicketMulti, which the game copies, and the buttons of Home (present, news) and of the work stage (pause).
using System.Collections.Generic;
using System.Reflection;
using Engine.Platform.Unity.NGUI.Dialog;
using Game.Bacon.Map;
using Game.Bacon.Novel;
using Game.Bacon.Puzzle;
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
				case "Scenes/Home":   // the present and news buttons open their dialogs
					var home = Runtime.BuildPrefab("Home", typeof(HomeView)).GetComponent<HomeView>();
					Field<GameObject>(home, "presentButton").GetComponent<UIButton>().onClick.Add(new EventDelegate(home, "ShowPresentBox"));
					Field<GameObject>(home, "newsButton").GetComponent<UIButton>().onClick.Add(new EventDelegate(home, "ShowInformation"));
					return home.gameObject;
				case "Scenes/Work":   // the stage's pause button pauses it
					var stage = Runtime.BuildPrefab("Work", typeof(WorkPlayView), typeof(MainController)).GetComponent<MainController>();
					stage.mainViewController.mainView.pauseButton.onClick.Add(new EventDelegate(stage, "Pause"));
					return stage.gameObject;
				case "Prefabs/Dialog/StoryUnlock":   // its own buttons choose the unlock: the frame shows none
					var unlock = Runtime.BuildPrefab("StoryUnlock", typeof(StoryUnlockDialogContent));
					unlock.GetComponent<StoryUnlockDialogContent>().confirmStyle = ConfirmStyle.None;
					return unlock;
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
					Field<Component>(map.GetComponent<EpisodeMapView>(), "_skipBtn").gameObject.SetActive(false);   // OnLoad shows it to a user with no target
					return map;
				case "Prefabs/Dialog/Setting":
				case "Prefabs/Dialog/SettingTitle":
					var menu = Runtime.BuildPrefab(path.Substring(path.LastIndexOf('/') + 1), typeof(DialogContent));
					foreach (var name in path.EndsWith("Title") ? new[] { "SoundSettings", "TextSettings", "DataTransfer" } : new[] { "SoundSettings", "TextSettings", "UserInfo", "DataTransfer" })
					{
						var button = Runtime.BuildPrefab(name + "Button", typeof(UIButton));
						button.transform.SetParent(menu.transform, false);
						button.GetComponent<UIButton>().onClick.Add(new EventDelegate(() => OpenSetting(name)));
					}
					return menu;
				case "Prefabs/Dialog/AddTicketMulti":
					var multi = Runtime.BuildPrefab("AddTicketMulti", typeof(DialogContent));
					var cell = Runtime.BuildPrefab("cell", typeof(AddTicketCell)).GetComponent<AddTicketCell>();   // the cell the game copies
					cell.transform.SetParent(multi.transform, false);
					cell.titleLabel.text = cell.overviewLabel.text = "{0}";   // the formats SetValue fills: ticket count, cost
					return multi;
			}
			return null;
		}

		/// <summary>A settings menu's button: its dialog pushed, closed by its OK and cancel (DataTransfer's OK checks the
		/// code instead).</summary>
		static void OpenSetting(string name)
		{
			var dialog = DialogStack.instance.Push(name).OnCancelPop();
			if (name != "DataTransfer") dialog.OnConfirmPop();
		}

		/// <summary>The header's stamina and ticket views: a sprite a point, as many as the server's maximum (5).</summary>
		internal static void AddHeaderSprites(HeaderView header)
		{
			foreach (Component view in new Component[] { header.staminaView, header.ticketView })
				for (int i = 1; i <= 5; i++)
				{
					var sprite = Runtime.Placeholder("sprite" + i);
					sprite.transform.SetParent(view.transform, false);
					Field<List<UISprite>>(view, "_sprites").Add(sprite.GetComponent<UISprite>());
				}
		}

		/// <summary>A route gauge's label sits in its line template `src`, so each line copied from it has its label.</summary>
		internal static void JoinGauge(RouteGaugeView gauge)
		{
			Field<UILabel>(gauge, "srcLabel").transform.SetParent(Field<GameObject>(gauge, "src").transform, false);
		}

		static T Field<T>(object target, string name)
		{
			return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
		}
	}
}
