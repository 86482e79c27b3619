using UnityEngine;

using Engine.Common;

namespace Engine.Platform.Unity
{
	/// <summary>
	///  エンジン内部のタスクを毎フレーム実行するコンポーネントです。
	/// </summary>
	/// <remarks>
	///  Observers and the asset pool (when no executor was registered) run their tasks here, so
	///  they work in every scene, with or without GameMain. It survives scene loads.
	/// </remarks>
	internal class TaskRunner : SingletonBehaviour<TaskRunner>
	{
		private TaskExecutor _executor = new TaskExecutor();

		public TaskExecutor executor
		{
			get { return _executor; }
		}

		protected override void OnAwake()
		{
			DontDestroyOnLoad( gameObject );
		}

		void Update()
		{
			_executor.Execute();
		}
	}	//	TaskRunner
}	//	Engine.Platform.Unity
