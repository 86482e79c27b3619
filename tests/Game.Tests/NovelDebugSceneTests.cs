using System.Linq;
using Game.Bacon.Novel.Drama;
using StandIn.Player;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
	/// <summary>The debug scenes of the story player and its sounds, started by name as the player starts them, on the
	/// server stand-in's scenario folder and define.txt.</summary>
	public class NovelDebugSceneTests
	{
		static void Gui(string label)
		{
			Assert.True(Runtime.RunUntil(() => Runtime.GuiButtons().Contains(label), 10f), label);
			PlayerHost.Execute("gui " + label);
		}

		/// <summary>Test_Novel lists the folder's files by their name parts, runs the chosen one in the interpreter its tag
		/// picks, and at its end comes back to the list, which now offers the file again.</summary>
		[Fact]
		public void TestNovelRunsAChosenFileAndComesBackToTheList()
		{
			GameWorld.Boot("Test_Novel");
			foreach (var label in new[] { "haruto", "01", "01.txt" }) Gui(label);
			Assert.True(Runtime.RunUntil(() => Object.FindObjectOfType<DramaInterpreter>() != null, 10f));
			StoryFlowTests.TapUntil(() => Runtime.GuiButtons().Contains("haruto_01_01.txt"), StoryFlowTests.windows.Prepend("ここに残る").ToArray());
		}

		[Fact]
		public void NovelDebugRunsItsScripts()
		{
			GameWorld.Boot("NovelDebug");
			Assert.True(Runtime.RunUntil(() => PlayerHost.Screen().Contains("_typing [TypewriterEffect, UILabel text=\"「おはよう、知夏。」\"]"), 10f));
		}

		/// <summary>Test_Root offers the scenario folders; one opens Test_Novel on it.</summary>
		[Fact]
		public void TestRootOpensAScenarioFolderInTestNovel()
		{
			GameWorld.Boot("Test_Root");
			Gui("main");
			Gui("kazuaki");
		}

		[Fact]
		public void TestSoundPlaysTheBgmAndSeOfDefine()
		{
			GameWorld.Boot("Test_Sound");
			Gui("ss_BGM_story_daily.mp3");
			Gui("ss_se_story_door");
			Runtime.RunFor(0.2f);
			Assert.Equal(new[] { "ss_BGM_story_daily", "ss_se_story_door" }, Object.FindObjectsOfType<AudioSource>().Where(a => a.isPlaying).Select(a => a.clip.name));
		}
	}
}
