/*
 * Downloads a file into Unity's temporary cache folder and returns it as a cached asset, or
 * returns the existing cached copy if the file is already there. Load checks the cache first. On a
 * miss it starts a WWW request, registers the loader with the executor and runs one Execute pass
 * at once. Each pass reports progress. When the download is done, the pass writes the bytes to
 * disk and raises OnFinish with a CachedAsset. It raises OnFinish with a NullAsset instead on a
 * request error, null bytes, a failed write, or five seconds without progress. _finished then
 * makes status report End and later passes return early.
 */
using Engine.Common;
using System;
using System.IO;
using UnityEngine;

namespace Engine.Platform.Unity.Asset
{
	public class RawCacheLoader : IAssetAsyncLoader, IAssetLoadState, ITask
	{
		public event Action<IAsset> OnFinish;

		public event Action<float> OnProgress;

		public RawCacheLoader(TaskExecutor executor, string basepath, string filename, string version_key)
		{
			this._executor = executor;
			// The cache path uses only filename, with any subfolders it contains; version_key
			// appears only in the download URL, so it does not affect the cache check in Load.
			this._cachePath = Application.temporaryCachePath + "/" + filename;
			this._baseUrl = basepath;
			this._path = filename;
			this._version = version_key;
		}

		public void Execute()
		{
			if (this._finished)
			{
				return;
			}
			if (this.OnProgress != null)
			{
				this.OnProgress(this.progress);
			}
			// Once the request is done, every branch below sets _finished and disposes the WWW, so
			// this block runs at most once.
			if (this._www.isDone)
			{
				if (this._www.error != null)
				{
					this.OnFinish(new NullAsset(this._path, this._www.url + " : " + this._www.error));
					this._finished = true;
					this._www.Dispose();
				}
				else if (this._www.bytes == null)
				{
					this.OnFinish(new NullAsset(this._path, "null bytes : " + this._path));
					this._finished = true;
					this._www.Dispose();
				}
				else
				{
					try
					{
						// The filename may include subfolders, so the directory is created before
						// writing; creating a folder that already exists does no harm.
						Directory.CreateDirectory(Path.GetDirectoryName(this._cachePath));
						File.WriteAllBytes(this._cachePath, this._www.bytes);
					}
					catch (Exception ex)
					{
						this._finished = true;
						this._www.Dispose();
						this.OnFinish(new NullAsset(this._path, "write failed : " + this._cachePath + " : " + ex.Message));
						return;
					}
					this.OnFinish(new CachedAsset(this._cachePath, null));
					this._finished = true;
					this._www.Dispose();
				}
				return;
			}
			// Stall detection: if progress has moved less than Epsilon since the last pass,
			// unscaled frame time is taken from the budget; any real advance resets it to 5
			// seconds. For example, stuck at 0.4 with 0.1 s frames, the budget drops below zero
			// after about 50 passes.
			if (this._www.progress - this._recentProgress < Mathf.Epsilon)
			{
				this._timeout -= Time.unscaledDeltaTime;
			}
			else
			{
				this._timeout = 5f;
			}
			this._recentProgress = this._www.progress;
			if (this._timeout < 0f)
			{
				this._www.Dispose();
				this._finished = true;
				this.OnFinish(new NullAsset(this._path, "timed out : " + this._path));
				return;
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

		public void Finish(IAsset asset_container)
		{
			this.OnFinish(asset_container);
		}

		public void Load()
		{
			// Cache hit: OnFinish fires synchronously, no task is registered and _www stays null.
			if (File.Exists(this._cachePath))
			{
				this.OnFinish(new CachedAsset(this._cachePath, null));
				return;
			}
			// No separator is inserted, so basepath must end with one; for example, "base/" plus
			// "a.bin" with key "3" gives "base/a.bin?version=3".
			this._www = new WWW(this._baseUrl + this._path + "?version=" + this._version);
			this._executor.AddTask(this);
			this.Execute();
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
				return this._www.error;
			}
		}

		public float progress
		{
			get
			{
				// This returns 1 for every outcome, including errors and timeouts, not only for a
				// successful download.
				if (this._finished)
				{
					return 1f;
				}
				if (this._www != null)
				{
					return this._www.progress;
				}
				return 0f;
			}
		}

		private TaskExecutor _executor;

		private string _cachePath;

		private string _baseUrl;

		private string _path;

		private string _version;

		private WWW _www;

		private bool _finished;

		private float _recentProgress;

		private float _timeout = 5f;
	}
}
