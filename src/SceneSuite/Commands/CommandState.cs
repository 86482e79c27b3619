/*
 * Lifecycle states of a command: idle, executing, complete and interrupting.
 */
namespace SceneSuite.Commands
{
    public enum CommandState
    {
        IDLING,
        EXECUTING,
        COMPLETE,
        INTERRUPTING,
    }
}
