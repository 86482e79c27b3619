using System.Collections;
using System.Collections.Generic;
using SceneSuite;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
	/// <summary>The scene-navigation job: SceneMediator moves through nested SceneObjects phase by phase.</summary>
	public class SceneNavigationTests
	{
		static readonly List<string> phases = new List<string>();

		class RecordingScene : SceneObject
		{
			public override IEnumerator OnPreLoad() { phases.Add("PreLoad " + scenePath); yield break; }
			public override IEnumerator OnLoad() { phases.Add("Load " + scenePath); yield break; }
			public override IEnumerator OnInit() { phases.Add("Init " + scenePath); yield break; }
			public override IEnumerator OnGoto() { phases.Add("Goto " + scenePath); yield break; }
			public override IEnumerator OnUnLoad() { phases.Add("UnLoad " + scenePath); yield break; }
		}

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
			Assert.True(Runtime.RunUntil(() => mediator.currentSceneId.path == path && !mediator.isProcessing, 5f), string.Join(", ", phases));
		}

		[Fact]
		public void GotoDescendsThroughNestedScenesAndBackReturns()
		{
			var mediator = Boot("/Game", "/Game/A", "/Game/A/B");
			phases.Clear();
			mediator.Goto(new SceneId("/Game/A/B"));
			Arrive(mediator, "/Game/A/B");
			Assert.Equal(new[] { "Goto /Game", "Load /Game/A", "Load /Game/A/B", "Init /Game/A/B" }, phases);
			Assert.True(mediator.GetSceneObjectBySceneId(new SceneId("/Game/A/B")).gameObject.activeInHierarchy);

			phases.Clear();
			mediator.histroy.Back();
			Arrive(mediator, "/Game");
			Assert.Equal(new[] { "Goto /Game/A/B", "PreLoad /Game", "UnLoad /Game/A/B", "PreLoad /Game", "UnLoad /Game/A", "Init /Game" }, phases);
			Assert.False(mediator.GetSceneObjectBySceneId(new SceneId("/Game/A")).gameObject.activeSelf);
		}
	}
}
