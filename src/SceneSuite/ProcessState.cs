/*
 * Scene process stages, with None as the default zero value.
 */
namespace SceneSuite
{
    public enum ProcessState
    {
        None,
        Goto,
        Init,
        Load,
        Unload,
        PreLoad,
    }
}
