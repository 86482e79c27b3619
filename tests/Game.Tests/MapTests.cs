using System;
using System.Linq;
using Engine.Platform.Unity.NGUI.Dialog;
using Game.Bacon.Map;
using Game.Bacon.Novel;
using Game.Manager;
using Game.Model;
using SceneSuite;
using StandIn.Player;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	/// <summary>The chapter map, episode map and single event jobs, from the start command as a new user.</summary>
	public class MapTests
	{
		/// <summary>Home as a new user (ServerJobTests.Home) and its promotion closed.</summary>
		internal static void ToHome()
		{
			ServerJobTests.Home();
			Do("wait 1", "tap confirmButton", "wait 0.5");
		}

		/// <summary>Runs player commands; returns what they printed.</summary>
		internal static string Do(params string[] lines) { return string.Concat(lines.Select(PlayerHost.Execute)); }

		internal static void At(string path, float seconds = 10f)
		{
			var m = SceneMediator.GetInstance();
			Assert.True(Runtime.RunUntil(() => m.currentSceneId.path == path && !m.isProcessing, seconds), "not at " + path);
		}

		internal static void Heading(string path)
		{
			Assert.True(Runtime.RunUntil(() => SceneMediator.GetInstance().destinedSceneId.ToString().Contains(path), 10f), "not to " + path);
		}

		internal static string Text(string path) { return GameObject.Find(path).GetComponent<UILabel>().text; }

		internal static bool Asked(string request) { lock (PlayerHost.server.log) return PlayerHost.server.log.Any(l => l.Contains(request)); }

		internal static string TopDialog() { var top = DialogStack.instance.Peek(); return top == null ? null : top.content.name; }

		/// <summary>A touch on the object, as the player's `tap` gives it.</summary>
		internal static void Tap(Component c)
		{
			c.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			c.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			c.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>The texture of the pooled stand art (a blank placeholder gives one when asked, as the real art has).</summary>
		internal static UITexture StandTexture(string asset)
		{
			return ((GameObject)GameInstance.instance.assetPool.Fetch(asset).asset).GetComponentInChildren<UITexture>();
		}

		static Transform Route(string charaId) { return Object.FindObjectsOfType<ChapterRouteView>().First(r => r.characterId == charaId).transform; }

		static EpisodeNodeView Node(int episodeId) { return Object.FindObjectsOfType<EpisodeNodeView>().First(n => n.id == episodeId); }

		/// <summary>A touch on the route ring at (x, -x) of its own plane.</summary>
		static void TouchRing(int x) { Do("tap chapter " + x + "," + -x); }

		static void ToChapterMap(string button = "storyButton")
		{
			Do("tap " + button);
			At("/Game/ChapterMap");
			Do("wait 1.5");
		}

		/// <summary>Home, story, the first chapter of the target's route.</summary>
		static string ToTargetsEpisodeMap()
		{
			ToHome();
			ToChapterMap();
			Do("send Dialog Confirm");
			return ToEpisodeMap("2");
		}

		static string ToEpisodeMap(string charaId)
		{
			Tap(Route(charaId).Find("1"));
			At("/Game/ChapterMap/EpisodeMap");
			return Do("wait 1");
		}

		/// <summary>Confirms the start of an episode and waits for the story scene.</summary>
		static void StartStory(EpisodeNodeView node)
		{
			Tap(node);
			Do("send Dialog Confirm");
			Heading("/Game/Story");
		}

		/// <summary>Reads the story as a user: taps the choice item or the speakers' message windows until done (by
		/// default: until a dialog opens).</summary>
		static void Read(Func<bool> done, string choice, params string[] speakers)
		{
			StoryFlowTests.TapUntil(done, speakers.Select(n => "_textContainer/セリフ：" + n).Prepend(choice).ToArray());
		}

		[Fact]
		public void ChapterMapShowsTheRouteRingAndLeadsToTheEpisodeMap()
		{
			ToHome();
			ToChapterMap();
			Assert.Contains("texture=story_tutorial_05", PlayerHost.Screen());
			Do("send Dialog Confirm", "wait 0.5");
			Assert.Equal("佐倉　一秋", Text("_routeTitleLabel"));
			Assert.Equal(2, Object.FindObjectsOfType<ChapterRouteBg>().Length);   // the prologue route leaves the ring
			Assert.Equal("50%", Route("2").Find("1/percentageLabel").GetComponent<UILabel>().text);
			TouchRing(300);   // the lower right side turns the ring to the next route
			Assert.Equal("早瀬　春人", Text("_routeTitleLabel"));
			Assert.Equal(0.5f, GameObject.Find("srcDiff").transform.localScale.x);   // this route's love, 90: half into its last segment
			TouchRing(-300);
			ToEpisodeMap("2");
			Assert.Null(GameObject.Find("chapter"));   // focused on the route, then hidden
			Do("tap _back");
			At("/Game/ChapterMap");
			Do("wait 1");
			Assert.NotNull(GameObject.Find("chapter"));
			Assert.DoesNotContain("story_tutorial", PlayerHost.Screen());   // the tutorial shows once
		}

		/// <summary>A screen is built afresh on each visit: the chapter map and an episode map entered again hold their routes once.</summary>
		[Fact]
		public void ScreensComeFreshOnEachVisit()
		{
			ToHome();
			ToChapterMap();
			Do("tap confirmButton");   // the tutorial
			for (int i = 0; i < 2; i++)
			{
				Assert.Equal(3, Object.FindObjectsOfType<ChapterRouteView>().Length);
				ToEpisodeMap("2");
				Assert.Single(Object.FindObjectsOfType<EpisodeRouteView>());
				Do("tap _back");
				At("/Game/ChapterMap");
				Do("tap _back");
				At("/Game/Home");
				ToChapterMap();
			}
		}

		[Fact]
		public void EpisodeMapUnlocksWithDiamondsAndStartsAStory()
		{
			Assert.DoesNotContain("Exception", ToTargetsEpisodeMap());
			Tap(Node(3));
			Do("tap diamondBtn", "wait 1.5");
			Assert.True(Asked("\"unlockGroup\":2"));
			Assert.Equal(20, UserDataManager.instance.userModel.diamond);
			Assert.False(Node(3).transform.Find("lock").GetComponent<UISprite>().enabled);
			Assert.Contains(Object.FindObjectOfType<Engine.Platform.Unity.UnityAudioManager>().GetComponents<AudioSource>(), a => a.clip != null && a.clip.name == "se_system_scenario_unlock");
			Tap(Node(2));
			Assert.Equal("チケット1を消費してストーリーを開始しますか？", DialogStack.instance.Peek().messageLabel.text);
			Do("send Dialog Cancel", "wait 0.5");
			StartStory(Node(2));
			Assert.True(Asked("/api/story/start"));
			Assert.Equal(5, UserDataManager.instance.userModel.currentTicket);   // 5 and the login bonus's 1, less the replay's 1
			Assert.Equal("s1", ((StoryInitializer)SceneMediator.GetInstance().destinedSceneId.query.extraObject).sessionId);
		}

		[Fact]
		public void ABranchEpisodeIsJoinedByAPathBentToItsSide()
		{
			ToHome();
			GameInstance.instance.masterModel.episode["main"]["3"].branch = 1;   // episode 2 of the route, beside the centre line
			ToChapterMap();
			Do("send Dialog Confirm");
			ToEpisodeMap("2");
			var from = Node(2).transform;
			var bend = from.GetComponent<PathView>().path.Single(group => group.Count == 2);
			var corner = bend[1].transform.position - from.position;   // where the second leg starts
			Assert.True(corner.x - corner.y < 0f, corner.ToString());   // on the left of the centre line, as the branch node is
			Assert.True(Node(3).transform.localPosition.x - Node(3).transform.localPosition.y < 0f);
		}

		[Fact]
		public void AfterAStoryTheReleasedEpisodeOpensWithThePremiumAppeal()
		{
			ToHome();
			var next = new SceneId("/Game/ChapterMap/EpisodeMap");   // as the story scene, a sibling of Home, returns
			next.query.SetExtraObject(new MapInitializer { routeCharacterId = "2", chapterNo = 1, unlockEpisodeId = new System.Collections.Generic.List<int> { 3 } });
			SceneMediator.GetInstance().Goto(next, false);
			Assert.True(Runtime.RunUntil(() => Object.FindObjectsOfType<EpisodeNodeView>().Any(n => n.id == 3 && n.GetComponent<Animation>().isPlaying), 10f));
			Assert.True(Runtime.RunUntil(() => Object.FindObjectOfType<PremiumAppealView>() != null, 5f));
			var appeal = Object.FindObjectOfType<PremiumAppealView>();
			Assert.Equal("特", appeal.appealText.labelList[0].text);
			At("/Game/ChapterMap/EpisodeMap", 15f);
			Do("wait 0.5");   // the appeal ends on the released node
			Assert.Equal(Node(3).transform.position, appeal.transform.position);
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
			ToChapterMap();
			Assert.Single(Object.FindObjectsOfType<ChapterRouteBg>());   // only the prologue route
			ToEpisodeMap("0");
			var stand = StandTexture("stand_02");
			Do("tap _skipBtn", "send Dialog Confirm", "wait 3");
			Assert.True(Asked("/api/story/start") && Asked("/api/story/result") && Asked("/api/story/update_like"));
			Assert.Equal("佐倉　一秋", Text("SelectTarget(Clone)/_nameJp"));
			Assert.Equal(1f, stand.alpha);   // the pooled stand keeps its alpha; the copy fades in
			Assert.Equal(1f, GameObject.Find("stand_02(Clone)").GetComponentInChildren<UITexture>().alpha);
			Do("tap _btn", "wait 0.5", "send Dialog Confirm", "wait 0.5", "send Dialog Confirm");
			At("/Game/Home");
			Assert.True(Asked("\"charaId\":2"));
		}

		[Fact]
		public void ProloguePlaysThroughToTheTargetSelection()
		{
			ToHome();
			ToChapterMap();
			Do("send Dialog Confirm");
			ToEpisodeMap("0");   // the prologue route, parked beside the ring
			StartStory(Node(1));
			Read(() => GameObject.Find("SelectTarget(Clone)") != null, "うん、平気", "春人", "一秋", "：");
			Assert.True(Asked("/api/story/result") && Asked("\"choiceIndex\":0,"));
			Assert.Equal("佐倉　一秋", Text("SelectTarget(Clone)/_nameJp"));
		}

		[Fact]
		public void MiniEpisodeFromTheEpisodeMapPlaysToItsResult()
		{
			ToTargetsEpisodeMap();
			StartStory(Object.FindObjectsOfType<EpisodeNodeView>().First(n => n.name == "1+"));
			Read(null, "甘いもの？", "一秋");
			Assert.True(Asked("GET /Scenario/mini/kazuaki_001.txt") && Asked("\"choiceIndex\":0,"));
		}

		[Fact]
		public void UnlockNeedsItemsOrDiamondsAndStartNeedsTickets()
		{
			ToTargetsEpisodeMap();
			UserDataManager.instance.userModel.diamond = 10;
			Tap(Node(3));
			Do("tap diamondBtn", "wait 0.5");
			Assert.Equal("AddDiamondShort(Clone)", TopDialog());
			Do("send Dialog Cancel", "wait 0.5");
			UserDataManager.instance.userModel.currentTicket = 0;
			Tap(Node(2));
			Do("send Dialog Confirm", "wait 0.5");
			Assert.Equal("AddTicketShort(Clone)", TopDialog());
			Do("send Dialog Cancel", "wait 0.5");
			Assert.False(Asked("/api/story/unlock") || Asked("/api/story/start"));
			Tap(Node(3));
			Do("tap itemBtn", "wait 0.5");   // 2 of the 3 release items
			Assert.Equal("x3", Text("ItemShort(Clone)/_conditionSrc(Clone)/_cost"));
			Do("send Dialog Confirm");
			Heading("/Game/WorkTop");
		}

		[Fact]
		public void MapNodesFollowStatusProgressAndTarget()
		{
			ToHome();
			Func<string, string, EpisodeNodeModel> node = (id, status) => new EpisodeNodeModel { episodeId = id, episodeGroup = "main", status = status };
			Assert.Equal(new[] { "CLEARED", "PLAYABLE_NEXT", "LOCKED_NEXT", "PLAYABLE_NEXT", "PLAYABLE_NEXT", "DISABLE", "DISABLE" },
				new[] { node("2", "clear"), node("2", "reading"), node("3", "lock"), node("2", "lock"), node("2", "unlock"), node("2", "disable"), node("2", "") }
					.Select(n => n.accessibility));
			Assert.Equal(1, node("2", "clear").needTicket);   // a replay costs less than the first reading
			Assert.Equal(2, node("2", "unlock").needTicket);

			ToChapterMap();
			Do("send Dialog Confirm");
			Assert.Equal("?????", Route("2").Find("2/titleLabel").GetComponent<UILabel>().text);   // progress -1: locked
			Tap(Route("2").Find("2"));
			Assert.Equal("/Game/ChapterMap", SceneMediator.GetInstance().destinedSceneId.path);
			ToEpisodeMap("2");
			Tap(Object.FindObjectsOfType<EpisodeNodeView>().First(n => n.name == "1+"));
			Assert.Equal("Mini Episode 一秋 #1", DialogStack.instance.Peek().titleLabel.text);
			Assert.Equal("MiniStoryStart(Clone)", TopDialog());
			Do("send Dialog Cancel", "tap _back");
			At("/Game/ChapterMap");
			Do("wait 1");
			TouchRing(300);
			ToEpisodeMap("3");
			Tap(Node(4));   // another character's route asks to change the target first
			Assert.Equal("TargetChange(Clone)", TopDialog());
			Do("send Dialog Confirm", "wait 1");
			Assert.True(Asked("\"charaId\":3"));
			Assert.Equal("TargetConfirm(Clone)", TopDialog());
			Do("send Dialog Confirm", "wait 0.5");
			Assert.Equal("3", GameInstance.instance.homeModel.targetCharacter);
		}

		static string Sprite(string path) { return GameObject.Find(path).GetComponent<UISprite>().spriteName; }

		static void ToSingleEvent()
		{
			ToHome();
			Do("tap eventRoll/_src(Clone)");
			At("/Game/SingleEvent");
			Do("wait 1");
		}

		[Fact]
		public void SingleEventShowsItsHeaderStockEndingAndRulesAndLeadsOn()
		{
			ToSingleEvent();
			Assert.Contains("texture=single_1_rule_02", PlayerHost.Screen());   // the rules show once per event
			Do("send Dialog Confirm", "wait 0.5");
			Assert.Contains("tex [UITexture texture=single_1_banner_l]", PlayerHost.Screen());
			Assert.Equal(new[] { "event_number_1", "event_number_2", "event_number_3", "event_number_1" },
				new[] { "mon1", "mon2", "day1", "day2" }.Select(d => Sprite("header/" + d)));
			Assert.Equal("release_item_02", Sprite("itemSrc(Clone)"));
			Assert.Equal("-", Text("itemSrc(Clone)"));   // nothing to unlock yet
			Assert.Equal("_off", Sprite("status/icon/complete"));
			Assert.Null(GameObject.Find("status/icon/goodEnd"));   // an ending the event does not have
			Assert.Equal("Episode 1", Text("currentEpisodeLabel"));
			Do("tap workButton");
			Heading("/Game/WorkTop?eventId=1&eventType=single");
		}

		[Fact]
		public void EventRouteComesFromTheEventModelAndStartsThroughTheEventApi()
		{
			ToSingleEvent();
			Do("send Dialog Confirm", "wait 0.5");
			ToChapterMap();
			Assert.DoesNotContain("story_tutorial", PlayerHost.Screen());   // the story tutorial is for the main route
			Assert.Equal("夏祭りの夜", Route("2").Find("1/titleLabel").GetComponent<UILabel>().text);
			ToEpisodeMap("2");
			Assert.Same(GameInstance.instance.eventModel("single", 1), Node(101).episodeModel.home);
			StartStory(Node(101));
			Assert.True(Asked("/api/event/single/1/story/start"));
			Read(null, "一緒に見る", "一秋", "：");
			Assert.True(Asked("/api/event/single/1/story/result") && Asked("\"choiceIndex\":0,"));
		}
	}
}
