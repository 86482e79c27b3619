/*
 * Navigates back to the parent of the current scene through the SceneMediator singleton, started
 * either by a click while the component is enabled or by Goto.
 */
using SceneSuite.Utils;
using System.Collections;

namespace SceneSuite.GUI
{
	public class ParentButton : SceneSuiteComp
	{
		void OnClick()
		{
			if (enabled)
			{
				StartCoroutine(Execute());
			}
		}

		public void Goto()
		{
			StartCoroutine(Execute());
		}

		public override IEnumerator Execute()
		{
			_isComplete = false;
			SceneMediator.GetInstance().Goto(SceneMediator.GetInstance ().currentSceneId.Parent, false);
			_isComplete = true;
			yield return null;
		}
	}
}
