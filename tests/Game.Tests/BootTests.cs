using Engine.Common;
using Engine.Platform.Unity;
using Engine.Platform.Unity.NGUI.Dialog;
using Engine.Sound;
using Game.Bacon.Sound;
using SceneSuite;
using StandIn.Player;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
	/// <summary>The boot job: the scene Game boots through GameMain and Booter and reaches the title screen.</summary>
	public class BootTests
	{
		[Fact]
		public void GameBootsToTheTitleWithAudioAndDialogSounds()
		{
			GameWorld.Boot("Game");
			var mediator = SceneMediator.GetInstance();
			Assert.True(Runtime.RunUntil(() => mediator.currentSceneId.path == "/Game/Title" && !mediator.isProcessing, 15f));
			Assert.Contains("versionLabel [UILabel text=\"ver1.0.8\"]", PlayerHost.Screen());

			var audio = Singleton<AudioManagerHolder>.instance.audioManager;
			Assert.Same(SingletonBehaviour<UnityAudioManager>.instance, audio);

			// The sound effects are registered by the initial load; a blank clip stands in for the downloaded one.
			audio.RegistSE(SE.POPUP_SHOW.filename(), UnityEngine.Resources.Load<UnityEngine.AudioClip>("popup"));
			DialogStack.instance.PushCommonPopup("title", "message", null);
			Assert.True(audio.IsPlayingSE(SE.POPUP_SHOW.filename()));
		}
	}
}
