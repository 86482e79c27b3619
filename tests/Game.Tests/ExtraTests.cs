/*
 * Drives the game's extras screens the way a player would, reusing the MapTests helpers: Do runs
 * player commands, At waits for a scene, Text reads a label and Asked searches the server log.
 * Each test starts at Home through ToHome, then may edit the master model before opening the
 * extras, so that album, profile and mini-episode screens build from the changed data. Checks
 * cover the screen dump, labels, playing audio sources, dialogs and the requests sent to the
 * server.
 */
using System.Linq;
using Engine.Platform.Unity;
using Engine.Platform.Unity.NGUI.Dialog;
using Game.Bacon.Extra;
using Game.Manager;
using StandIn.Player;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Game.Tests.MapTests;

namespace Game.Tests
{
	/// <summary>The extras job: album, profile and mini episodes, from the start command as a new user.</summary>
	public class ExtraTests
	{
		[Fact]
		public void ExtrasShowTheAlbumTheProfileAndTheMiniEpisodes()
		{
			ToHome();
			Do("tap extraButton");
			At("/Game/Extra");
			Do("wait 1", "tap _albumBtn");
			At("/Game/Extra/Album");
			Do("wait 1");
			// A regex is used because the InteractionView id printed in the screen dump changes
			// from run to run.
			Assert.Matches("_src\\(Clone\\) \\[BoxCollider, InteractionView#\\d+, UILabel text=\"本編\", UISprite sprite=extra_button_line]", PlayerHost.Screen());
			Assert.Contains("_tex [UITexture texture=cg_02_01_256", PlayerHost.Screen());
			Do("tap _cgSrc(Clone)", "wait 1");   // the full CG in landscape
			Assert.Contains("_cgTex [UITexture texture=cg_02_01]", PlayerHost.Screen());
			Assert.Equal("出会い", Text("_cgTitle"));
			Do("tap _cgInteraction", "wait 1", "tap _back");

			At("/Game/Extra");
			// Fetched before the profile opens, so this is the pooled stand asset itself; its
			// alpha is compared after the profile's copy has appeared.
			var stand = StandTexture("stand_02");
			Do("wait 1", "tap _profileBtn");
			At("/Game/Extra/Profile");
			Do("wait 1", "tap _cvContainer", "wait 0.3");
			// Each label path is mapped through Text in order, so the expected array lines up with
			// the names one by one.
			Assert.Equal(new[] { "佐倉　一秋", "10月9日", "A型", "生徒会の先輩。", "20％" }, new[] { "_nameJp", "_birth", "_blood", "_description", "_love" }.Select(Text));
			Assert.Equal(1f, stand.alpha);   // the pooled stand keeps its alpha; the copy fades in
			Assert.Equal(1f, GameObject.Find("stand_02(Clone)").GetComponentInChildren<UITexture>().alpha);
			Assert.Contains(Object.FindObjectOfType<UnityAudioManager>().GetComponents<AudioSource>(), a => a.isPlaying && a.clip.name.StartsWith("voice_02_profile_"));
			Do("send ProfileCharacterSelectView Next", "wait 1.5");
			Assert.Equal("早瀬　春人", Text("_nameJp"));
			Assert.DoesNotContain("profile_caption_02", PlayerHost.Screen());   // the previous caption hides and goes
			Do("tap _back");

			At("/Game/Extra");
			Do("wait 1", "tap _miniEpisodeBtn");
			At("/Game/Extra/MiniEpisode");
			Do("wait 1");
			Assert.Equal("解放率 66％", Text("_rate"));
			// Cells are sorted by name so the comparison does not depend on the order
			// FindObjectsOfType returns them in; the middle cell's question is expected to be
			// empty.
			Assert.Equal(new[] { "好きな食べ物は？", "", "苦手なものは？" }, Object.FindObjectsOfType<MiniEpisodeCell>().OrderBy(c => c.name).Select(c => c.GetComponentsInChildren<UILabel>().First(l => l.name == "_question").text));
			Do("tap cell_0", "send Dialog Confirm", "wait 2");   // 見る
			Assert.True(Asked("GET /Scenario/mini/kazuaki_001.txt"));   // the mini story loads to play here

			Do("tap _back");
			At("/Game/Extra");
			UserDataManager.instance.UpdateGitai(true);
			Do("wait 1", "tap _albumBtn", "wait 1");   // refused while gitai is on
			Assert.Equal("擬態中はエクストラを表示できません。", DialogStack.instance.Peek().messageLabel.text);
			// The destined scene stays /Game/Extra, which shows the refusal left navigation where
			// it was.
			Assert.Equal("/Game/Extra", SceneSuite.SceneMediator.GetInstance().destinedSceneId.path);
		}
	
		[Fact]
		public void AMiniEpisodeThatFailsToLoadGivesTheListBack()
		{
			ToHome();
			// A serial number of 99 turns into the file name kazuaki_099.txt, the request checked
			// below.
			Game.GameInstance.instance.masterModel.episode["mini"]["201"].mini.serialNo = 99;   // a scenario the server does not have
			Do("tap extraButton");
			At("/Game/Extra");
			Do("wait 1", "tap _miniEpisodeBtn");
			At("/Game/Extra/MiniEpisode");
			Do("wait 1", "tap cell_0", "send Dialog Confirm", "wait 2");
			Assert.True(Asked("GET /Scenario/mini/kazuaki_099.txt"));
			// An enabled UI camera after the failed load shows input was given back to the list.
			Assert.True(CameraSet.Fetch("UI").GetComponent<UICamera>().enabled);
			Do("tap cell_0", "wait 0.5");   // the list takes taps again
			Assert.Equal("好きな食べ物は？", DialogStack.instance.Peek().messageLabel.text);
		}

		/// <summary>
		/// Gives the tab labels in child order, e.g. "01-20" then "21-25".
		/// </summary>
		static string[] Tabs()
		{
			return Object.FindObjectOfType<HorizontalButtonListView>().GetComponentsInChildren<UILabel>().Select(l => l.text).ToArray();
		}

		[Fact]
		public void AlbumGroupsEventCgsAndMiniEpisodesComeInRangesOfTwenty()
		{
			ToHome();
			var minis = GameInstance.instance.masterModel.miniEpisode["2"].episode;   // 25 mini episodes for the first character
			// Keys 4 to 25 are written, so the first character ends up with 25 mini episodes,
			// which split into tabs of twenty: 1 to 20 and 21 to 25.
			for (int i = 4; i <= 25; i++) minis[i.ToString()] = new Game.Model.MasterModel.MiniEpisodeSummaryModel { episodeId = "202", title = "Q" + i };
			Do("tap extraButton");
			At("/Game/Extra");
			Do("wait 1", "tap _albumBtn");
			At("/Game/Extra/Album");
			Do("wait 1");
			// Index 1 is the second tab of the list.
			Tap(Object.FindObjectOfType<HorizontalButtonListView>().GetComponentsInChildren<Engine.Platform.Unity.NGUI.InteractionView>()[1]);
			Do("wait 0.2");
			Assert.Equal("夏祭りイベント", Text("_labelSrc(Clone)"));   // an event's CGs under its title
			Assert.True(GameObject.Find("_cgSrc(Clone)/_lock").GetComponent<UISprite>().enabled);   // not seen yet
			Do("tap _back");

			At("/Game/Extra");
			Do("wait 1", "tap _miniEpisodeBtn");
			At("/Game/Extra/MiniEpisode");
			Do("wait 1");
			Assert.Equal(new[] { "01-20", "21-25" }, Tabs());
			Assert.Equal("解放率 8％", Text("_rate"));
			Tap(Object.FindObjectOfType<HorizontalButtonListView>().GetComponentsInChildren<Engine.Platform.Unity.NGUI.InteractionView>()[1]);
			Do("wait 0.2");
			// The second tab holds episodes 21 to 25, five cells.
			Assert.Equal(5, Object.FindObjectsOfType<MiniEpisodeCell>().Length);
			// The drag goes straight to the view instead of through a player command.
			Object.FindObjectOfType<AlbumCharacterSelectView>().OnBeganDrag(new Vector2(-10f, 0f));   // the next character
			Do("wait 0.2");
			Assert.Equal(new[] { "1-1" }, Tabs());
			Assert.Equal("解放率 100％", Text("_rate"));
		}
	}
}
