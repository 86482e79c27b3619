using System;
using System.IO;
using System.Linq;
using Engine.Platform.Unity.NGUI.Dialog;
using Game.Bacon.Novel;
using Engine.Common;
using Game.Bacon.Map;
using Game.Manager;
using SceneSuite;
using StandIn.Player;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
	/// <summary>The chapter map and episode map jobs (issue 8), from the start command as a new user.</summary>
	public class MapTests
	{
		/// <summary>Boot, tap start, agree, wait through the initial load to Home and close its promotion.</summary>
		internal static void ToHome()
		{
			GameWorld.Boot("Game");
			At("/Game/Title", 15f);
			Do("send TitleView TapStart", "wait 1", "send Dialog Confirm");
			At("/Game/Home", 20f);
			Do("wait 1", "send Dialog Confirm", "wait 0.5");
		}

		/// <summary>Runs player commands; returns what they printed.</summary>
		internal static string Do(params string[] lines)
		{
			return string.Concat(lines.Select(PlayerHost.Execute));
		}

		internal static void At(string path, float seconds = 10f)
		{
			var m = SceneMediator.GetInstance();
			Assert.True(Runtime.RunUntil(() => m.currentSceneId.path == path && !m.isProcessing, seconds), "not at " + path);
		}

		internal static string Text(string path)
		{
			return GameObject.Find(path).GetComponent<UILabel>().text;
		}

		/// <summary>A touch on the object, as the player's `tap` gives it.</summary>
		internal static void Tap(Component c)
		{
			c.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			c.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			c.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}

		static Transform Route(string charaId)
		{
			return Object.FindObjectsOfType<ChapterRouteView>().First(r => r.characterId == charaId).transform;
		}

		/// <summary>A touch on the route ring at (x, -x) of its own plane.</summary>
		static void TouchRing(float x)
		{
			var ring = GameObject.Find("chapter");
			Device.mousePosition = Engine.Platform.Unity.CameraSet.Fetch(ring.layer).WorldToScreenPoint(ring.transform.TransformPoint(new Vector3(x, -x, 0f)));
			Tap(ring.transform);
		}

		static EpisodeNodeView Node(int episodeId)
		{
			return Object.FindObjectsOfType<EpisodeNodeView>().First(n => n.id == episodeId);
		}

		static void ToEpisodeMap()
		{
			ToHome();
			Do("tap storyButton");
			At("/Game/ChapterMap");
			Do("wait 1", "send Dialog Confirm", "wait 1");
			Tap(Route("2").Find("1"));
			At("/Game/ChapterMap/EpisodeMap");
			Do("wait 1");
		}

		internal static bool Asked(string request)
		{
			lock (PlayerHost.server.log) return PlayerHost.server.log.Any(l => l.Contains(request));
		}

		/// <summary>The scenario files come with the story player (issue 5): until they are there, a one-line stand-in
		/// is served while the test runs. Returns the files written, to be deleted.</summary>
		internal static string[] Scenario(params string[] names)
		{
			var written = names.Select(n => Path.Combine(AppContext.BaseDirectory, "ServerData", "Scenario", n + ".txt")).Where(f => !File.Exists(f)).ToArray();
			foreach (var file in written)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(file));
				File.WriteAllText(file, "# stand-in\n");
			}
			return written;
		}

		internal static string Screen()
		{
			return PlayerHost.Screen();
		}

		[Fact]
		public void ChapterMapShowsTheRouteRingAndLeadsToTheEpisodeMap()
		{
			ToHome();
			Do("tap storyButton");
			At("/Game/ChapterMap");
			Do("wait 1");
			Assert.Contains("texture=story_tutorial_05", Screen());
			Do("send Dialog Confirm", "wait 1.5");
			Assert.Equal("佐倉　一秋", Text("_routeTitleLabel"));
			Assert.Equal(2, Object.FindObjectsOfType<ChapterRouteBg>().Length);   // the prologue route leaves the ring
			Assert.Equal("50%", Route("2").Find("1/percentageLabel").GetComponent<UILabel>().text);
			TouchRing(300f);   // the lower right side of the ring turns it to the next route
			Assert.Equal("早瀬　春人", Text("_routeTitleLabel"));
			TouchRing(-300f);
			Assert.Equal("佐倉　一秋", Text("_routeTitleLabel"));
			Tap(Route("2").Find("1"));
			At("/Game/ChapterMap/EpisodeMap");
			var initializer = (MapInitializer)SceneMediator.GetInstance().destinedSceneId.query.extraObject;
			Assert.Equal("2", initializer.routeCharacterId);
			Assert.Equal(1, initializer.chapterNo);
			Assert.Null(GameObject.Find("chapter"));   // focused on the route, then hidden
			Do("tap _back");
			At("/Game/ChapterMap");
			Do("wait 1");
			Assert.NotNull(GameObject.Find("chapter"));
			Assert.DoesNotContain("story_tutorial", Screen());   // the tutorial shows once
		}
	
		[Fact]
		public void PrologueSkipPlaysThePrologueThroughAndSelectsATarget()
		{
			ToHome();
			var home = GameInstance.instance.homeModel;   // a player still on the prologue
			home.targetCharacter = "0";
			home.current.charaId = 0;
			home.current.chapterId = 1;
			UserDataManager.instance.userModel.targetCharaId = "0";
			Do("tap storyButton");
			At("/Game/ChapterMap");
			Do("wait 1");
			Assert.Equal(1, Object.FindObjectsOfType<ChapterRouteBg>().Length);   // only the prologue route
			Tap(Route("0").Find("1"));
			At("/Game/ChapterMap/EpisodeMap");
			var stand = StandTexture("stand_02");
			Do("wait 1", "tap _skipBtn", "send Dialog Confirm", "wait 3");
			Assert.True(Asked("/api/story/start") && Asked("/api/story/result") && Asked("/api/story/update_like"));
			Assert.Equal("佐倉　一秋", Text("SelectTarget(Clone)/_nameJp"));
			Assert.Equal(1f, stand.alpha);   // the pooled stand keeps its alpha; the copy fades in
			Assert.Equal(1f, GameObject.Find("stand_02(Clone)").GetComponentInChildren<UITexture>().alpha);
			Do("tap _btn", "wait 0.5", "send Dialog Confirm", "wait 0.5", "send Dialog Confirm");
			At("/Game/Home");
			Assert.True(Asked("\"charaId\":2"));
		}

		/// <summary>The texture of the pooled stand art (a blank placeholder gives one when asked, as the real art has).</summary>
		internal static UITexture StandTexture(string asset)
		{
			return ((GameObject)GameInstance.instance.assetPool.Fetch(asset).asset).GetComponentInChildren<UITexture>();
		}

		[Fact]
		public void EpisodeMapUnlocksWithDiamondsAndStartsAStory()
		{
			ToEpisodeMap();
			Assert.Equal(new[] { "1", "1+", "2" }, Object.FindObjectsOfType<EpisodeNodeView>().Select(n => n.name).OrderBy(n => n));
			Assert.True(Node(3).transform.Find("lock").GetComponent<UISprite>().enabled);
			Tap(Node(3));
			Do("tap diamondBtn", "wait 1.5");
			Assert.True(Asked("\"unlockGroup\":2"));
			Assert.Equal("unlock", Node(3).episodeModel.status);
			Assert.False(Node(3).transform.Find("lock").GetComponent<UISprite>().enabled);

			var files = Scenario("define", "main/kazuaki_01_01");
			try
			{
				Tap(Node(2));
				Assert.Equal("チケット1を消費してストーリーを開始しますか？", DialogStack.instance.Peek().messageLabel.text);
				Do("send Dialog Confirm");
				var m = SceneMediator.GetInstance();
				Assert.True(Runtime.RunUntil(() => m.destinedSceneId.path == "/Game/Story", 10f));
				Assert.True(Asked("/api/story/start"));
				Assert.Equal("s1", ((StoryInitializer)m.destinedSceneId.query.extraObject).sessionId);
			}
			finally
			{
				foreach (var file in files) File.Delete(file);
			}
		}
	}
}
