using System.Linq;
using Engine.Platform.Unity.NGUI;
using Engine.Platform.Unity.NGUI.Dialog;
using Game.Manager;
using SceneSuite;
using StandIn.Player;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
	/// <summary>The jobs on the way in, through the player and the server stand-in: login and account creation,
	/// the initial load, the home screen, and a server in maintenance.</summary>
	public class ServerJobTests
	{
		internal static SceneMediator Title(bool keepUser = false)
		{
			GameWorld.Boot("Game", keepUser);
			var mediator = SceneMediator.GetInstance();
			Arrive(mediator, "/Game/Title");
			return mediator;
		}

		internal static void Arrive(SceneMediator mediator, string path, float seconds = 20f)
		{
			Assert.True(Runtime.RunUntil(() => mediator.currentSceneId.path == path && !mediator.isProcessing, seconds), mediator.currentSceneId.path);
		}

		/// <summary>A new user taps start and agrees to the terms.</summary>
		internal static void Agree()
		{
			PlayerHost.Execute("send TitleView TapStart");
			Assert.Equal("Agreement(Clone)", DialogStack.instance.Peek().content.name);
			DialogStack.instance.Confirm();
		}

		/// <summary>The way Home of a new user (every test's): start, agree, the initial load, and the login bonus that the
		/// day's first home index brings, its popup tapped. Home's promotion is then on top.</summary>
		internal static SceneMediator Home()
		{
			var mediator = Title();
			Agree();
			Arrive(mediator, "/Game/LoginBonus", 30f);
			PlayerHost.Execute("tap getItemPopup");
			Arrive(mediator, "/Game/Home");
			return mediator;
		}

		static string[] Requests()
		{
			return PlayerHost.server.log.Select(line => line.Split(' ', '?')[1]).Where(path => path.StartsWith("/api/")).ToArray();
		}

		[Fact]
		public void FirstStartCreatesTheAccountAndASecondStartLogsInStraightAway()
		{
			Home();
			Assert.Equal(new[] { "/api/login", "/api/user/create", "/api/master" }, Requests().Take(3));
			Assert.Equal("sid", LoginConfig.Cookie.Name);    // the master and home index need the session
			Assert.Equal("YWI=", LoginConfig.ParseCookie("sid=YWI=; Path=/; HttpOnly").Value);   // base64 padding stays in the value
			Assert.Equal("1001", UserDataManager.instance.userModel.id);

			var mediator = Title(keepUser: true);
			PlayerHost.Execute("send TitleView TapStart");
			Arrive(mediator, "/Game/Home");
			Assert.Equal(new[] { "/api/login", "/api/master" }, Requests().Take(2));
		}

		[Fact]
		public void InitialLoadBuildsTheMasterAndPreloadsWhatLaterScreensFetchAtOnce()
		{
			var mediator = Title();
			UserDataManager.instance.heroFirstName = "葵";
			Agree();
			Arrive(mediator, "/Game/LoginBonus", 30f);   // the first screen after the initial load on a new user's first day
			var master = GameInstance.instance.masterModel;
			Assert.Equal("Kazuaki", master.character["2"].charaName.firstNameEn);
			Assert.Equal("葵", master.character["1"].charaName.firstName);
			var noEvents = new Game.Model.MasterModel();   // a master without event info names the hero as well
			noEvents.BuildFromJson("{\"character\":{\"1\":{\"charaId\":\"1\",\"type\":1,\"charaName\":{\"firstName\":\"知夏\"}}}}");
			Assert.Equal("葵", noEvents.character["1"].charaName.firstName);
			Assert.Equal("single", master.eventInfo["single"].episode["main"]["101"].eventType);
			var pool = GameInstance.instance.assetPool;
			Assert.Contains("今日もがんばろう", ((TextAsset)pool.Fetch("chibi_theater").asset).text);
			Assert.True(pool.isCached("eventatlas") && pool.isCached("stand_02"));
		}

		[Fact]
		public void HomeShowsTheIndexAndItsButtonsReachTheirScenes()
		{
			var mediator = Home();
			string screen = PlayerHost.Screen();
			Assert.Contains("currentTargetLabel [UILabel text=\"Kazuaki Sakura\"]", screen);
			Assert.Contains("currentChapterLabel [UILabel text=\"Chapter 1\"]", screen);
			Assert.Contains("currentEpisodeLabel [UILabel text=\"Episode 2\"]", screen);
			Assert.Matches("staminaRecoveryLabel \\[UILabel text=\"0[12]:[0-5][0-9]\"\\]", screen);
			Assert.Contains("presentCountLabel [UILabel text=\"3\"]", screen);
			Assert.Matches("\\[BoxCollider, InteractionView#\\d+, UITexture texture=single_1_banner_m]", screen);
			Assert.IsType<SlideShowDialogContent>(DialogStack.instance.Peek().content);
			Assert.True(GameObject.Find("shopButton").GetComponent<AlertButton>().showAlert);

			DialogStack.instance.Confirm();
			PlayerHost.Execute("tap extraButton");
			Arrive(mediator, "/Game/Extra");
			PlayerHost.Execute("tap _home");
			Arrive(mediator, "/Game/Home");
			PlayerHost.Execute("send HomeView ShowTitle");
			Arrive(mediator, "/Game/Title");
		}

		[Fact]
		public void MaintenanceShowsItsMessageAndReturnsToTheTitle()
		{
			var mediator = Title();
			PlayerHost.Execute("answer api/master 20000 ただいまメンテナンス中です。");
			Agree();
			Assert.True(Runtime.RunUntil(() => DialogStack.instance.Peek() != null && DialogStack.instance.Peek().titleLabel.text == "メンテナンス", 10f));
			Assert.Equal("ただいまメンテナンス中です。", DialogStack.instance.Peek().messageLabel.text);
			DialogStack.instance.Confirm();
			Arrive(mediator, "/Game/Title");
			Assert.Null(DialogStack.instance.Peek());
		}
	}
}
