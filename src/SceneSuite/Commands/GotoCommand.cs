/*
 * Command that asks the SceneMediator to go to a stored scene, then completes immediately.
 */
namespace SceneSuite.Commands
{
	public class GotoCommand : Command
	{
		public SceneId sceneId;
		public GotoCommand (SceneId sceneId) : base (null, null)
		{
			this.sceneId = sceneId;
		}

		public override void Execute ()
		{
			SceneMediator.GetInstance ().Goto (this.sceneId, false);
			base.Execute ();
		}
	}
}
