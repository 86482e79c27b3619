/*
 * Works like the back button: a click while enabled, or Goto, starts Execute, which wraps the
 * history Foward call between clearing and setting _isComplete.
 */
using System.Collections;
using SceneSuite.Utils;

namespace SceneSuite.GUI
{
    public class FowardButton : SceneSuiteComp
    {
        void OnClick() {
            if( enabled ) StartCoroutine( Execute() );
        }

        public void Goto()
        {
            StartCoroutine( Execute() );
        }
        
        public override IEnumerator Execute()
        {
			_isComplete = false;
			SceneMediator.GetInstance().histroy.Foward();
			_isComplete = true;
			yield return null;
		}
    }
}
