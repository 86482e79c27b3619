/*
 * Tests SceneMediator navigation using RecordingScene objects, which append each lifecycle phase
 * and their path to one shared list. Boot builds one scene object per path and waits until the
 * mediator settles on the first path. Arrive waits for a given path with no move in progress. Most
 * tests clear the phase list before a move and compare the exact sequence recorded. The same setup
 * also exercises HistoryManager and the GotoButton, ParentButton, BackButton and FowardButton
 * components through NGUI OnClick messages.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SceneSuite;
using SceneSuite.GUI;
using StandIn.Player;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
	/// <summary>The scene-navigation job: SceneMediator moves through nested SceneObjects phase by phase.</summary>
	public class SceneNavigationTests
	{
		/// <summary>
		/// Static and shared by every RecordingScene and every test in the class, so Boot and the
		/// tests clear it before a recorded move.
		/// </summary>
		static readonly List<string> phases = new List<string>();

		/// <summary>
		/// Each phase records "Phase path" and returns at once, except OnUnLoad, which spends one
		/// frame.
		/// </summary>
		class RecordingScene : SceneObject
		{
			public override IEnumerator OnPreLoad() { phases.Add("PreLoad " + scenePath); yield break; }
			public override IEnumerator OnLoad() { phases.Add("Load " + scenePath); yield break; }
			public override IEnumerator OnInit() { phases.Add("Init " + scenePath); yield break; }
			public override IEnumerator OnGoto() { phases.Add("Goto " + scenePath); yield break; }
			public override IEnumerator OnUnLoad() { phases.Add("UnLoad " + scenePath); yield return null; }   // takes a frame, as a fade-out does
		}

		/// <summary>
		/// paths[0] must be the scene the mediator lands on at start, since Boot waits for it and
		/// fails after 5 s otherwise.
		/// </summary>
		static SceneMediator Boot(params string[] paths)
		{
			GameWorld.Boot("");
			phases.Clear();
			foreach (var path in paths)
				Runtime.BuildObject(path, go => go.GetComponent<RecordingScene>().scenePath = path, typeof(RecordingScene));
			var mediator = SceneMediator.GetInstance();
			Assert.True(Runtime.RunUntil(() => mediator.currentSceneId.path == paths[0] && !mediator.isProcessing, 5f));
			return mediator;
		}

		static void Arrive(SceneMediator mediator, string path)
		{
			// On timeout the assertion message lists the phases recorded so far, showing where the
			// move stopped.
			Assert.True(Runtime.RunUntil(() => mediator.currentSceneId.path == path && !mediator.isProcessing, 5f), string.Join(", ", phases));
		}

		[Fact]
		public void GotoDescendsThroughNestedScenesAndBackReturns()
		{
			var mediator = Boot("/Game", "/Game/A", "/Game/A/B");
			phases.Clear();
			// From /Game to /Game/A/B: Goto runs on the scene being left, then Load on each new
			// level top-down, and Init only on the destination.
			mediator.Goto(new SceneId("/Game/A/B"));
			Arrive(mediator, "/Game/A/B");
			Assert.Equal(new[] { "Goto /Game", "Load /Game/A", "Load /Game/A/B", "Init /Game/A/B" }, phases);
			Assert.True(mediator.GetSceneObjectBySceneId(new SceneId("/Game/A/B")).gameObject.activeInHierarchy);

			phases.Clear();
			// Going up two levels runs Goto on the scene being left, then PreLoad of /Game and
			// UnLoad of a level for each level, deepest first, and finally Init on /Game.
			mediator.histroy.Back();
			Arrive(mediator, "/Game");
			Assert.Equal(new[] { "Goto /Game/A/B", "PreLoad /Game", "UnLoad /Game/A/B", "PreLoad /Game", "UnLoad /Game/A", "Init /Game" }, phases);
			// The scene that was left is deactivated, not destroyed.
			Assert.False(mediator.GetSceneObjectBySceneId(new SceneId("/Game/A")).gameObject.activeSelf);
		}

		static GotoButton Button(string path, string scenePath)
		{
			return Runtime.BuildObject(path, go => go.GetComponent<GotoButton>().scenePath = scenePath, typeof(GotoButton)).GetComponent<GotoButton>();
		}

		/// <summary>The scene-button job: NGUI's OnClick on GotoButton, ParentButton, BackButton and FowardButton.</summary>
		[Fact]
		public void SceneButtonsMoveThroughScenesAndHistoryWhenClicked()
		{
			var mediator = Boot("/Game", "/Game/A", "/Game/A/B");
			Button("/Game/A/Next", "./B");
			Runtime.BuildObject("/Buttons", typeof(BackButton), typeof(FowardButton), typeof(ParentButton));
			mediator.Goto(new SceneId("/Game/A"));
			Arrive(mediator, "/Game/A");
			Runtime.Frame();   // the button's Start
			// Traced through the history: /Game(0), /Game/A(1), GotoButton to /Game/A/B(2), then
			// ParentButton adds /Game/A(3). Two Backs move to position 2 and then 1, and Foward
			// moves back to 2, leaving all four entries.
			foreach (var click in new[] { "GotoButton /Game/A/B", "ParentButton /Game/A", "BackButton /Game/A/B", "BackButton /Game/A", "FowardButton /Game/A/B" })
			{
				PlayerHost.Execute("send " + click.Split(' ')[0] + " OnClick");
				Arrive(mediator, click.Split(' ')[1]);
			}
			Assert.Equal("<HistoryManager>0:/Game > 1:/Game/A > 2:/Game/A/B > 3:/Game/A", mediator.histroy.ToString());
			Assert.Equal(2, mediator.histroy.position);
		}

		/// <summary>History: Foward and Back stop at the ends, Refresh runs the scene's Goto and Init again and Back
		/// still goes back after it, and a new move after Back drops the entries ahead.</summary>
		[Fact]
		public void HistoryBackForwardAndRefresh()
		{
			var mediator = Boot("/Game", "/Game/A", "/Game/A/B", "/Game/C");
			var history = mediator.histroy;
			mediator.Goto(new SceneId("/Game/A"));
			Arrive(mediator, "/Game/A");
			mediator.Goto(new SceneId("/Game/A/B"));
			Arrive(mediator, "/Game/A/B");
			// At the newest entry Foward starts no move.
			history.Foward();
			Assert.False(mediator.isProcessing);
			phases.Clear();
			// A refresh repeats only Goto and Init of the current scene, without Load.
			mediator.Refresh();
			Arrive(mediator, "/Game/A/B");
			Assert.Equal(new[] { "Goto /Game/A/B", "Init /Game/A/B" }, phases);

			// Back still lands on /Game/A, so the refresh added no history entry.
			history.Back();
			Arrive(mediator, "/Game/A");
			history.Back();
			Arrive(mediator, "/Game");
			// At position 0 Back starts no move.
			history.Back();
			Assert.False(mediator.isProcessing);
			// A new move from position 0 drops the /Game/A and /Game/A/B entries ahead of it.
			mediator.Goto(new SceneId("/Game/C"));
			Arrive(mediator, "/Game/C");
			Assert.Equal("<HistoryManager>0:/Game > 1:/Game/C", history.ToString());
		}

		/// <summary>GotoButton paths: "./" below its containing scene, each "../" one level up, absolute paths
		/// formatted; the query and extra object go with the move; a relative path with no containing scene fails.</summary>
		[Fact]
		public void SceneButtonPathsResolveAgainstTheirContainingScene()
		{
			var mediator = Boot("/Game", "/Game/A", "/Game/A/B");
			var buttons = new[] { Button("/Game/A/B/b1", "./D"), Button("/Game/A/B/b2", "../C"), Button("/Game/A/B/b3", "../../X"), Button("/Game/A/b4", "/Game/A/") };
			buttons[3].query = "k=v";
			buttons[3].extraObject = 7;
			mediator.Goto(new SceneId("/Game/A/B"));
			Arrive(mediator, "/Game/A/B");
			// Paths resolve in the buttons' Start, which needs this frame: "./D" under /Game/A/B
			// gives /Game/A/B/D, "../C" gives /Game/A/C, "../../X" gives /Game/X, and the trailing
			// slash of "/Game/A/" is dropped.
			Runtime.Frame();
			Assert.Equal(new[] { "/Game/A/B/D", "/Game/A/C", "/Game/X", "/Game/A" }, buttons.Select(b => b.scenePath));

			// The button's query and extraObject travel with the move in destinedSceneId.
			buttons[3].SendMessage("OnClick");
			Arrive(mediator, "/Game/A");
			Assert.Equal("v", mediator.destinedSceneId.query.GetValue("k"));
			Assert.Equal(7, mediator.destinedSceneId.query.extraObject);

			var lone = new GameObject("b5");
			lone.transform.SetParent(new GameObject("NoScene").transform);
			lone.AddComponent<GotoButton>().scenePath = "./Z";
			// The button's Start runs on the next player step, and its error text comes back in
			// the output of the wait command.
			Assert.Contains("コンテナシーンが見つからないため、相対パスを解決できません", PlayerHost.Execute("wait 0.1"));
		}
	}
}
