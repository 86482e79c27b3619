/*
 * On click while enabled, or through Goto, starts Execute as a coroutine, which clears
 * _isComplete, steps the mediator's history back, then sets it again.
 */
using System.Collections;
using SceneSuite.Utils;

namespace SceneSuite.GUI
{
    public class BackButton : SceneSuiteComp
    {
        void OnClick()
        {
            if (enabled) StartCoroutine(Execute());
        }

        public void Goto()
        {
            StartCoroutine(Execute());
        }

        public override IEnumerator Execute()
        {
            _isComplete = false;
            SceneMediator.GetInstance().histroy.Back();
            _isComplete = true;
            yield return null;
        }
    }
}
