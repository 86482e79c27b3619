using System;
using System.Linq;
using Engine.Platform.Unity.NGUI.Dialog;
using Game.Manager;
using StandIn.Player;
using StandIn.Server;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
	/// <summary>The ModelSuite protocol the jobs rest on, against the server stand-in: request shapes, the
	/// success range, the status handlers, retry, and the master version.</summary>
	public class ModelSuiteTests
	{
		static int Count(string path)
		{
			// Each log entry is the method, a space, then the path followed by either "?query" or
			// " request=...". Splitting on both separators leaves the bare path at index 1, so
			// "GET /api/master?time=..." counts as "/api/master".
			return PlayerHost.server.log.Count(line => line.Split(' ', '?')[1] == path);
		}

		static Dialog Shown(Func<Dialog, bool> which)
		{
			// Polls for up to 10 s of player time until a dialog is on top and passes the
			// predicate, failing the test otherwise; the dialog is returned for further checks.
			Assert.True(Runtime.RunUntil(() => DialogStack.instance.Peek() != null && which(DialogStack.instance.Peek()), 10f));
			return DialogStack.instance.Peek();
		}

		[Fact]
		public void GetSendsTheFieldsInTheQueryAndPostSendsTheRequestJson()
		{
			ServerJobTests.Home();
			var log = PlayerHost.server.log;
			// The first two requests are always the login with the stored uuid, then the user
			// creation, both sent as POST with a request= JSON body.
			Assert.Equal("POST /api/login request={\"uuid\":\"" + PlayerPrefs.GetString("uuid") + "\"}", log[0]);
			// The uuid must be 36 characters of hex and dashes, and the one-time token 32 hex
			// characters, with the fields in this order.
			Assert.Matches("^POST /api/user/create request=\\{\"uuid\":\"[-0-9a-f]{36}\",\"oneTimeToken\":\"[0-9a-f]{32}\"\\}$", log[1]);
			Assert.StartsWith("GET /api/master?time=", log.First(line => line.Contains("/api/master")));    // its null tables left out
		}

		[Fact]
		public void SuccessRangeBuildsTheModelAndAClientErrorAbortsAfterItsDialog()
		{
			ServerJobTests.Home();
			DialogStack.instance.Confirm();    // the promotion
			var server = PlayerHost.server;

			// AnswerNext sets the answer code for the next call to that API only; 10100 is treated
			// here as a code inside the success range, so the model is built and the box opens
			// with 3 presents.
			server.AnswerNext("api/present/index", 10100);
			PlayerHost.Execute("send HomeView ShowPresentBox");
			Shown(d => d.content.name == "PresentBox(Clone)");
			Assert.Equal(3, UserDataManager.instance.userPresentIndexModel.PresentListCount);
			DialogStack.instance.Confirm();

			// An error code with a message: the dialog shows the server's message with the code
			// appended on its own line.
			server.AnswerNext("api/information/index", 40010, "お知らせを読み込めません。");
			PlayerHost.Execute("send HomeView ShowInformation");
			Assert.Equal("お知らせを読み込めません。\n（お問い合わせコード：40010）", Shown(d => d.titleLabel.text == "Error").messageLabel.text);
			DialogStack.instance.Confirm();
			// Leaves a second for any retry to be sent before the request count is checked.
			Runtime.RunFor(1f);
			Assert.Equal(1, Count("/api/information/index"));    // a GET is tried three times, but the error aborts it
		}

		[Fact]
		public void TimeOutOffersARetryAndANewMasterVersionReturnsToTheTitle()
		{
			var mediator = ServerJobTests.Home();
			DialogStack.instance.Confirm();
			var server = PlayerHost.server;

			server.AnswerNext("api/present/index", GameServer.TimeOut);
			// Without the speed-up, the timeout would take a full 60 s of test time.
			Time.timeScale = 60f;    // the 60 s limit runs in scaled time
			PlayerHost.Execute("send HomeView ShowPresentBox");
			Assert.Contains("応答がありません", Shown(d => d.titleLabel.text == "Error").messageLabel.text);
			// Restored before confirming so the retried request and later waits run at normal
			// speed.
			Time.timeScale = 1f;
			DialogStack.instance.Confirm();
			Shown(d => d.content.name == "PresentBox(Clone)");
			Assert.Equal(2, Count("/api/present/index"));
			DialogStack.instance.Confirm();

			// After the player's versions command, the next model call shows the データ更新 dialog
			// instead of the information screen, and confirming it leads back to /Game/Title.
			PlayerHost.Execute("versions");
			PlayerHost.Execute("send HomeView ShowInformation");
			Shown(d => d.titleLabel.text == "データ更新");
			DialogStack.instance.Confirm();
			ServerJobTests.Arrive(mediator, "/Game/Title");
		}
	}
}
