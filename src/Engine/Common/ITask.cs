/*
 * Schedulable task contract with a priority, an Execute, Pause or End status, and Execute.
 */
namespace Engine.Common {
    /// <summary>
    /// タスクインタフェース
    /// </summary>
    public interface ITask {
        int priority { get; }
        TaskStatus status { get; }
        void Execute();
    }

    public enum TaskStatus {
        Execute,
        Pause,
        End,
    }
}
