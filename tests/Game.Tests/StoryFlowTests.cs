using System;
using System.Linq;
using Engine.Platform.Unity.NGUI.Dialog;
using Game.Bacon.Map;
using Game.Bacon.Novel;
using Game.Bacon.Novel.Drama;
using Game.Bacon.View;
using SceneSuite;
using StandIn.Player;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
	/// <summary>The story jobs through the player and the server stand-in: an episode started from the episode map runs in
	/// the Story screen, posts its result, shows the result and like dialogs and returns to the map; a suspended one is
	/// resumed from Home after the program starts again.</summary>
	public class StoryFlowTests
	{
		/// <summary>A new user at Home opens the episode map of Haruto's first chapter (as the chapter map's GotoEpisode
		/// does) and starts the episode as its node's start dialog does.</summary>
		static SceneMediator StartEpisode(string episodeId)
		{
			var mediator = ServerJobTests.Home();
			// This dismisses the promotion that Home leaves on top; left open, it would satisfy
			// TapUntil's default goal before any tap.
			DialogStack.instance.Confirm();
			var map = new SceneId("/Game/ChapterMap/EpisodeMap");
			// The map reads its route and chapter from the query's extra object, so it must be set
			// before Goto.
			map.query.SetExtraObject(new MapInitializer { routeCharacterId = "3", chapterNo = 1 });
			mediator.Goto(map);
			ServerJobTests.Arrive(mediator, "/Game/ChapterMap/EpisodeMap");
			// First throws if no node on the map has this episode id.
			var node = UnityEngine.Object.FindObjectsOfType<EpisodeNodeView>().First(n => n.episodeModel.episodeId == episodeId);
			// The node's start dialog is bypassed by calling StartStory directly with the route
			// from the home model.
			UnityEngine.Object.FindObjectOfType<EpisodeMapView>().StartStory(GameInstance.instance.homeModel.route["3"], node.episodeModel);
			ServerJobTests.Arrive(mediator, "/Game/Story");
			return mediator;
		}

		/// <summary>Taps the first of the named objects that is on screen, every frame, until done (by default: until a
		/// dialog opens).</summary>
		internal static void TapUntil(Func<bool> done, params string[] names)
		{
			Assert.True(Runtime.RunUntil(() =>
			{
				// The goal is checked before tapping, so no tap lands after it is met; a null goal
				// means "any dialog is open".
				if ((done ?? (() => DialogStack.instance.Peek() != null))()) return true;
				// Names are tried in order and the first one found is pressed, so a prepended
				// choice label wins over the text windows whenever it is shown.
				var go = names.Select(GameObject.Find).FirstOrDefault(g => g != null);
				// A press followed by a release counts as one tap.
				if (go != null) { go.SendMessage("OnPress", true); go.SendMessage("OnPress", false); }
				return false;
			}, 30f));
		}

		internal static readonly string[] windows = { "_textContainer/セリフ：春人", "_textContainer/セリフ：：" };

		static T Content<T>() where T : DialogContent
		{
			// If a dialog of another type is on top, this keeps waiting until the 10 second limit.
			Assert.True(Runtime.RunUntil(() => DialogStack.instance.Peek() != null && DialogStack.instance.Peek().content is T, 10f));
			return (T)DialogStack.instance.Peek().content;
		}

		static string Request(string path)
		{
			// The second field of a log line, cut at any '?', is the request path; Last throws if
			// that path was never requested.
			return PlayerHost.server.log.Last(line => line.Split(' ', '?')[1] == "/api/" + path);
		}

		[Fact]
		public void NormalEpisodeFromTheEpisodeMapPostsItsResultShowsTheDialogsAndReturnsToTheMap()
		{
			var mediator = StartEpisode("4");
			TapUntil(null, windows.Prepend("一緒に屋上へ行く").ToArray());
			Content<StoryResultDialogContent>();
			// Contains matches only the start of the body, so fields after cgNames are not
			// checked.
			Assert.Contains("{\"episodeSessionId\":\"s1\",\"choiceSusccess\":true,\"choiceIndex\":0,\"cgNames\":[\"still_haruto_01\"]", Request("story/result"));
			string screen = PlayerHost.Screen();
			Assert.Contains("titleLabel [UILabel text=\"早瀬　春人\"]", screen);
			Assert.Contains("_lineLabelSrc(Clone) [UILabel text=\"選択肢\"]", screen);

			DialogStack.instance.Confirm();
			Content<StoryUpdateLikeDialogContent>();
			// Three taps take the like count from 0 to 3, shown as "003" and later posted as
			// currentLike 3.
			for (int i = 0; i < 3; i++) PlayerHost.Execute("tap likeButton");
			Assert.Equal("003", Content<StoryUpdateLikeDialogContent>().currentLike.text);
			DialogStack.instance.Confirm();
			Assert.Equal("Review(Clone)", Content<DialogContent>().name);
			DialogStack.instance.Peek().Cancel();
			ServerJobTests.Arrive(mediator, "/Game/ChapterMap/EpisodeMap");
			Assert.Contains("\"currentLike\":3", Request("story/update_like"));
			var route = GameInstance.instance.homeModel.route["3"];
			var episodes = route.chapters["3"].episodes["main"];
			// The server's answer marks episode 4 clear with like 3, unlocks episode 5, and sets
			// the route's love to 95.
			Assert.Equal(new object[] { "clear", 3, "unlock", 95 }, new object[] { episodes["4"].status, episodes["4"].lastLike, episodes["5"].status, route.love });
		}

		[Fact]
		public void LineEpisodeFromTheEpisodeMapPostsItsResult()
		{
			StartEpisode("5");
			TapUntil(null, "明日会える？", "_typing");
			Content<StoryResultDialogContent>();
			Assert.Contains("{\"episodeSessionId\":\"s1\",\"choiceSusccess\":false,\"choiceIndex\":0,\"cgNames\":[]", Request("story/result"));
		}

		[Fact]
		public void SuspendSavesTheTapAndChoiceAndHomeResumesThereAfterARestart()
		{
			var mediator = StartEpisode("4");
			var novel = UnityEngine.Object.FindObjectOfType<NovelBaseInterpreter>();
			// This stops once the heap records choice index 1, i.e. after "ここに残る" has been picked.
			TapUntil(() => novel.HeapValue("choicing_index_0") == 1f, windows.Prepend("ここに残る").ToArray());
			// The tap count is kept so it can be compared with the suspend body and with the
			// resumed position.
			int taps = novel.read.tap;
			PlayerHost.Execute("tap _suspendButton");
			Assert.Equal("StorySuspend(Clone)", Content<DialogContent>().name);
			DialogStack.instance.Confirm();
			ServerJobTests.Arrive(mediator, "/Game/Home");
			Assert.Contains("{\"taps\":" + taps + ",\"episodeSessionId\":\"s1\",\"choiceIndexs\":[1]", Request("story/suspend"));

			// keepUser keeps the account, so starting again logs in straight to Home.
			mediator = ServerJobTests.Title(keepUser: true);   // the program started again
			PlayerHost.Execute("send TitleView TapStart");
			ServerJobTests.Arrive(mediator, "/Game/Home");
			DialogStack.instance.Confirm();   // the promotion
			PlayerHost.Execute("tap storyButton");
			Assert.Equal("StoryResumption(Clone)", Content<DialogContent>().name);
			DialogStack.instance.Confirm();
			ServerJobTests.Arrive(mediator, "/Game/Story");
			novel = UnityEngine.Object.FindObjectOfType<NovelBaseInterpreter>();
			Assert.True(Runtime.RunUntil(() => novel.read.tap == taps && UnityEngine.Object.FindObjectOfType<WindowTextView>() != null, 10f));
			Assert.Equal(1f, novel.HeapValue("choicing_index_0"));
			// No choice is offered on resume because the choice was already made before
			// suspending.
			Assert.Null(UnityEngine.Object.FindObjectOfType<ChoiceItemView>());
		}

		[Fact]
		public void ASuspendTheServerRefusesFadesTheStoryBackIn()
		{
			var mediator = StartEpisode("4");
			Assert.True(Runtime.RunUntil(() => UnityEngine.Object.FindObjectOfType<WindowTextView>() != null, 10f));
			// Only the next suspend request is answered with this error code and message.
			PlayerHost.server.AnswerNext("api/story/suspend", 40010, "中断できませんでした");
			PlayerHost.Execute("tap _suspendButton");
			Assert.Equal("StorySuspend(Clone)", Content<DialogContent>().name);
			DialogStack.instance.Confirm();
			Assert.True(Runtime.RunUntil(() => DialogStack.instance.Peek() != null && DialogStack.instance.Peek().titleLabel.text == "Error", 10f));
			DialogStack.instance.Confirm();
			// The story counts as faded back in once the fade texture's alpha reaches 0; the scene
			// stays Story.
			Assert.True(Runtime.RunUntil(() => ContentFade.FadeCompleted() && ContentFade.instance.GetComponent<UITexture>().alpha == 0f, 5f));
			Assert.Equal("/Game/Story", mediator.currentSceneId.path);
		}
	}
}
