/*
 * Routes a click to the inherited Goto, but only while the component is enabled.
 */
using SceneSuite.Utils;

namespace SceneSuite.GUI
{
    public class GotoButton : GotoComp
    {
        void OnClick()
        {
            if (enabled) Goto();
        }
    }
}
