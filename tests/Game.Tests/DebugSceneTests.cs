using System;
using System.IO;
using StandIn.Player;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
	/// <summary>The debug scenes that need no server, started by name as the player starts them.</summary>
	public class DebugSceneTests
	{
		/// <summary>ConnectView: its code fills no URL, so the current-URL cell shows two empty lines; GotoTitle loads the game.</summary>
		[Fact]
		public void ConnectViewShowsItsEmptyUrlsAndGoesToTheTitle()
		{
			GameWorld.Boot("ConnectView");
			PlayerHost.Execute("send ConnectView UpdateView");
			Assert.Contains("urlLabel [UILabel text=\"\\n\"]", PlayerHost.Screen());
			PlayerHost.Execute("send ConnectView GotoTitle");
			Assert.True(Runtime.RunUntil(() => PlayerHost.Screen().Contains("versionLabel [UILabel text=\"ver1.0.8\"]"), 15f));
		}

		/// <summary>TestTune: the purchase button sends the sample purchase event to MAT and prints its item.</summary>
		[Fact]
		public void TestTuneSendsTheSamplePurchaseEventToMat()
		{
			GameWorld.Boot("TestTune");
			PlayerHost.Execute("send TestTune OnPressedPurchaseButton");
			Assert.Contains("debugText [Text text=\"\\nevent item = MATItem(name: testItem", PlayerHost.Screen());
		}

		/// <summary>elranix_test: its InterpreterExtTest runs the script's test, coroutine_test (one second) and hogea/b/c in order.</summary>
		[Fact]
		public void ElranixTestRunsTheExtensionCommands()
		{
			var output = new StringWriter();
			var console = Console.Out;
			Console.SetOut(output);
			try
			{
				GameWorld.Boot("elranix_test");
				Runtime.RunFor(1.5f);
			}
			finally { Console.SetOut(console); }
			Assert.Contains("TEST!!!!!\nSTART WAITING\nWAIT ENDED\na\nb\nc\n", output.ToString());
		}
	}
}
