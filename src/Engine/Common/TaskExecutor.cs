/*
 * Keeps tasks ordered by descending priority and, on each Execute call, runs every task whose
 * status is Execute, then removes those reporting End; TaskExecutorHolder exposes one shared,
 * settable executor.
 */
using System.Collections.Generic;

namespace Engine.Common
{
	/// <summary>
	///  タスクマネージャです。
	/// </summary>
	public class TaskExecutor
	{
		private List<ITask>	_taskContainer	= new List<ITask>();

		public void AddTask(ITask task)
		{
			int insert_point = 0;

			for ( ; insert_point < _taskContainer.Count; ++insert_point )
			{
				// Inserting before the first equal or lower priority puts a new task ahead of
				// existing ones with the same priority; e.g. 10,1 plus a new 10 gives new 10, 10,
				// 1.
				if ( task.priority >= _taskContainer[insert_point].priority )
				{
					break;
				}
			}

			_taskContainer.Insert(insert_point, task);
		}

		/// <summary>
		///  更新を行います。
		/// </summary>
		public void Execute()
		{
			ITask task;

			for ( int n = 0; n < _taskContainer.Count; ++n )
			{
				task = _taskContainer[n];

				switch ( task.status )
				{
				case TaskStatus.Execute:	task.Execute();	break;
				case TaskStatus.Pause:					break;
				case TaskStatus.End:					break;
				}
			}

			Cleanup();
		}	//	Execute()

		private void Cleanup()
		{
			// Walking backwards keeps RemoveAt from shifting indices not yet visited.
			for ( int n = (_taskContainer.Count - 1) ; 0 <= n ; n-- )
			{
				if ( TaskStatus.End == _taskContainer[n].status )
				{
					_taskContainer.RemoveAt(n);
				}
			}
		}
	}	//	TaskExecutor

	/// <summary>
	///  シングルトン化したタスクマネージャです。
	/// </summary>
	public class TaskExecutorHolder : Singleton<TaskExecutorHolder>
	{
		private TaskExecutorHolder() {}

		public TaskExecutor	taskExecutor
		{
			get;
			set;
		}
	}
}	//	Engine.Common
