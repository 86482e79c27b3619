/*
 * Loads an asset from Resources asynchronously and returns it wrapped in a CachedAsset. Load
 * starts the ResourceRequest and registers the loader with the executor. Each Execute pass reports
 * progress, and once the request is done it marks the loader finished and raises OnFinish with the
 * loaded object. The error property always returns null.
 */
using Engine.Common;
using System;
using UnityEngine;

namespace Engine.Platform.Unity.Asset
{

    public class UnityAssetLoader : IAssetAsyncLoader, IAssetLoadState, ITask
	{
		public event Action<IAsset> OnFinish;

		public event Action<float> OnProgress;

		public UnityAssetLoader(TaskExecutor executor, string assetPath)
		{
			this._executor = executor;
			this._path = assetPath;
		}

		public void Execute()
		{
			// Before Load there is no request to poll, so the pass does nothing.
			if (this._asyncOp == null)
			{
				return;
			}
			if (this.OnProgress != null)
			{
				this.OnProgress(this.progress);
			}
			if (this._asyncOp.isDone)
			{
				// _finished is set before OnFinish, so status already reads End inside the
				// callback.
				this._finished = true;
				this.OnFinish(new CachedAsset(this._path, this._asyncOp.asset));
			}
		}

		public int priority
		{
			get
			{
				return 10;
			}
		}

		public TaskStatus status
		{
			get
			{
				if (this._finished)
				{
					return TaskStatus.End;
				}
				return TaskStatus.Execute;
			}
		}

		public void Finish(IAsset asset)
		{
			this.OnFinish(asset);
		}

		public void Load()
		{
			this._asyncOp = Resources.LoadAsync(this.path);
			this._executor.AddTask(this);
		}

		public string path
		{
			get
			{
				return this._path;
			}
		}

		public string error
		{
			get
			{
				return null;
			}
		}

		public float progress
		{
			get
			{
				if (this._asyncOp == null)
				{
					return 0f;
				}
				return this._asyncOp.progress;
			}
		}

		private TaskExecutor _executor;

		private string _path;

		private bool _finished;

		private ResourceRequest _asyncOp;
	}
}
