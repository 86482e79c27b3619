using System;
using System.Collections.Generic;

namespace Engine.Platform.Unity.Asset
{
	using Engine.Common;

	/// <summary>
	/// まとめて読み込むアセットの一覧
	/// </summary>
	/// <remarks>
	/// Each asset's handler gets OnEndAssetBundleRequest when that asset is done; onAllFinished is
	/// called once all of them are, on the executor's next pass after the last one (at once when
	/// there is no executor or no request).
	/// </remarks>
	public class AssetRequestContainer : ITask
	{
		TaskExecutor					_executor;
		Action							_onAllFinished;
		List<string>					_paths		= new List<string>();
		List<ISceneAssetEventHandler>	_handlers	= new List<ISceneAssetEventHandler>();
		int								_remaining	= 0;
		bool							_started	= false;
		bool							_notified	= false;

		public AssetRequestContainer(TaskExecutor executor, Action onAllFinished)
		{
			_executor		= executor;
			_onAllFinished	= onAllFinished;
		}

		public void AddRequest(string assetPath, ISceneAssetEventHandler handler)
		{
			_paths.Add(assetPath);
			_handlers.Add(handler);
		}

		/// <summary>
		/// Starts every request with request (the pool's Load or Fetch).
		/// </summary>
		internal void Start(Func<string, Action<IAsset>, IAssetLoadState> request)
		{
			if ( _started ) return;
			_started	= true;
			_remaining	= _paths.Count;

			for ( int i = 0; i < _paths.Count; i++ )
			{
				ISceneAssetEventHandler handler = _handlers[i];
				request(_paths[i], (IAsset asset) =>
				{
					if ( null != handler ) handler.OnEndAssetBundleRequest(asset);
					_remaining--;
					if ( null == _executor ) Execute();
				});
			}

			if ( null == _executor || 0 == _paths.Count )
			{
				Execute();
			}
			else
			{
				_executor.AddTask(this);
			}
		}

		public int priority { get { return 0; } }

		public TaskStatus status { get { return _notified ? TaskStatus.End : TaskStatus.Execute; } }

		public void Execute()
		{
			if ( _notified || !_started || 0 < _remaining ) return;
			_notified = true;
			if ( null != _onAllFinished ) _onAllFinished();
		}
	}	//	AssetRequestContainer
}	//	Engine.Platform.Unity.Asset
