using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ModelSuite;

namespace Engine.Platform.Unity.Asset
{
	using Engine.Common;

	/// <summary>
	/// アセットプール
	/// </summary>
	/// <remarks>
	/// Keeps loaded assets by the name they were asked for, with a reference count (AssetPoolEntry).
	/// - Load takes a reference; Unload gives one back, and the asset is released at zero.
	/// - Fetch gives the pooled asset, loading it first (with one reference) when it is missing.
	///   The synchronous Fetch never loads: it gives a NullAsset when the asset is not pooled.
	/// - Bundles come from the bundle path (AssetDownloader, with the hash from the manifest). Once a
	///   manifest is loaded, a name it does not list is loaded from Resources (UnityAssetLoader).
	/// - Raw files (RawFetch) are downloaded from the raw path into the temporary cache
	///   (RawCacheLoader); their asset is the cached file's path.
	/// Loads run on the registered TaskExecutor (or the engine's own runner before one is set).
	/// A failed load is not pooled; its callbacks get the NullAsset, never during the call that
	/// started the load.
	/// </remarks>
	public class AssetPool : Singleton<AssetPool>, IAssetPool, IRequestPool
	{
		/// <summary>
		/// 読込中のアセット
		/// </summary>
		class Pending
		{
			public LoadState				state		= new LoadState();
			public int						count		= 1;
			public List<Action<IAsset>>		callbacks	= new List<Action<IAsset>>();
			public bool						starting	= false;
			public bool						finished	= false;
		}

		/// <summary>
		/// 読込状態（完了時は 1）
		/// </summary>
		class LoadState : IAssetLoadState
		{
			public float progress { get; private set; }

			public event Action<float> OnProgress;

			public void Report(float value)
			{
				progress = value;
				if ( OnProgress != null ) OnProgress(value);
			}
		}

		/// <summary>
		/// 次のタスク実行時に一度だけ処理を行うタスク
		/// </summary>
		class DeferredCall : ITask
		{
			Action	_action;
			bool	_done = false;

			public DeferredCall(Action action) { _action = action; }

			public int priority { get { return 0; } }

			public TaskStatus status { get { return _done ? TaskStatus.End : TaskStatus.Execute; } }

			public void Execute()
			{
				if ( _done ) return;
				_done = true;
				_action();
			}
		}

		TaskExecutor						_executor;
		MonoBehaviour						_mono;
		string								_rawPath	= string.Empty;
		string								_bundlePath	= string.Empty;
		string								_versionKey	= "0";
		Dictionary<string, Hash128>			_hashes		= null;

		Dictionary<string, AssetPoolEntry>	_assets		= new Dictionary<string, AssetPoolEntry>();
		Dictionary<string, AssetPoolEntry>	_raws		= new Dictionary<string, AssetPoolEntry>();
		Dictionary<string, Pending>			_loading	= new Dictionary<string, Pending>();
		Dictionary<string, Pending>			_rawLoading	= new Dictionary<string, Pending>();

		private AssetPool() { }

		//============================================================
		//	Setup
		//============================================================
		public void RegistExecutor(TaskExecutor executor)
		{
			_executor = executor;
		}

		/// <summary>
		/// Model requests run as coroutines of this behaviour.
		/// </summary>
		public void RegistMono(MonoBehaviour mono)
		{
			_mono = mono;
		}

		public void SetRawPath(string path)
		{
			_rawPath = path;
		}

		public void SetBundlePath(string path)
		{
			_bundlePath = path;
		}

		public void SetVersionKey(string key)
		{
			_versionKey = key;
		}

		TaskExecutor executor
		{
			get { return null != _executor ? _executor : TaskRunner.instance.executor; }
		}

		MonoBehaviour mono
		{
			get { return null != _mono ? (MonoBehaviour)_mono : TaskRunner.instance; }
		}

		//============================================================
		//	Bundle assets
		//============================================================
		public IAssetLoadState Load(string filename, Action<IAsset> onfinish)
		{
			return Acquire(_assets, _loading, filename, onfinish, true, false);
		}

		/// <summary>
		/// Loads start at once, so an interrupting load is an ordinary one.
		/// </summary>
		public IAssetLoadState InterruptLoad(string filename, Action<IAsset> onfinish)
		{
			return Load(filename, onfinish);
		}

		public IAssetLoadState Fetch(string filename, Action<IAsset> onfinish)
		{
			return Acquire(_assets, _loading, filename, onfinish, false, false);
		}

		public IAsset Fetch(string filename)
		{
			return Pooled(_assets, filename);
		}

		public bool isCached(string filename)
		{
			return _assets.ContainsKey(filename) || _raws.ContainsKey(filename);
		}

		//============================================================
		//	Raw files
		//============================================================
		public IAssetLoadState RawFetch(string filename, Action<IAsset> onfinish)
		{
			return Acquire(_raws, _rawLoading, filename, onfinish, false, true);
		}

		public IAssetLoadState InterruptRawFetch(string filename, Action<IAsset> onfinish)
		{
			return RawFetch(filename, onfinish);
		}

		public IAsset RawFetch(string filename)
		{
			return Pooled(_raws, filename);
		}

		/// <summary>
		/// Forgets the raw file and deletes its cached copy.
		/// </summary>
		public void RawDelete(string filename)
		{
			_raws.Remove(filename);
			string cache_path = Application.temporaryCachePath + "/" + filename;
			if ( File.Exists(cache_path) ) File.Delete(cache_path);
		}

		//============================================================
		//	Unload
		//============================================================
		public void Unload(string filename)
		{
			if ( Release(_assets, _loading, filename) ) return;
			Release(_raws, _rawLoading, filename);
		}

		public void Unload(IAsset asset)
		{
			if ( null == asset ) return;
			Unload(asset.assetName);
		}

		public void UnloadAll()
		{
			foreach ( var entry in _assets.Values ) entry.asset.Unload();
			foreach ( var entry in _raws.Values ) entry.asset.Unload();
			_assets.Clear();
			_raws.Clear();
		}

		//============================================================
		//	Manifest
		//============================================================
		/// <summary>
		/// Loads the manifest bundle; onupdate gets the names of all bundles it lists.
		/// </summary>
		public void LoadManifest(string filename, Action<string[]> onupdate, Action<string> onerror)
		{
			new AssetManifestLoader(executor, _bundlePath + filename + "?version=" + _versionKey, ReadManifest, onupdate, onerror);
		}

		List<string> ReadManifest(AssetBundleManifest manifest)
		{
			var names = new List<string>();
			_hashes = new Dictionary<string, Hash128>(StringComparer.OrdinalIgnoreCase);
			if ( null == manifest )
			{
				Debug.LogWarning("AssetPool :: the manifest bundle holds no manifest");
				return names;
			}
			foreach ( string name in manifest.GetAllAssetBundles() )
			{
				_hashes[name] = manifest.GetAssetBundleHash(name);
				names.Add(name);
			}
			return names;
		}

		//============================================================
		//	Model request
		//============================================================
		/// <summary>
		/// Builds the model with args as its URL parameters; onfinish gets it as the asset, or a
		/// NullAsset when the request failed. A pre-request is sent the same way.
		/// </summary>
		public IAssetLoadState Request<MODELTYPE>(string[] args, Action<IAsset> onfinish, bool asPreRequest) where MODELTYPE : RESTModel
		{
			var state = new LoadState();
			mono.StartCoroutine(RequestProcess<MODELTYPE>(args, onfinish, state));
			return state;
		}

		IEnumerator RequestProcess<MODELTYPE>(string[] args, Action<IAsset> onfinish, LoadState state) where MODELTYPE : RESTModel
		{
			MODELTYPE model = Activator.CreateInstance<MODELTYPE>();
			model.SetParameters(null == args ? new string[0] : args);
			yield return mono.StartCoroutine(model.Build());

			string name = typeof(MODELTYPE).Name;
			IAsset result;
			if ( model.IsSuccess() )
			{
				result = new CachedAsset(name, model);
			}
			else
			{
				result = new NullAsset(name, "request failed : " + name);
			}
			state.Report(1.0F);
			if ( null != onfinish ) onfinish(result);
		}

		//============================================================
		//	Internals
		//============================================================
		IAsset Pooled(Dictionary<string, AssetPoolEntry> pool, string filename)
		{
			AssetPoolEntry entry;
			if ( pool.TryGetValue(filename, out entry) ) return entry.asset;
			return new NullAsset(filename, "not loaded : " + filename);
		}

		IAssetLoadState Acquire(Dictionary<string, AssetPoolEntry> pool, Dictionary<string, Pending> loading
								, string filename, Action<IAsset> onfinish, bool count_up, bool raw)
		{
			// プール済み
			AssetPoolEntry entry;
			if ( pool.TryGetValue(filename, out entry) )
			{
				if ( count_up ) entry.count++;
				var done = new LoadState();
				done.Report(1.0F);
				if ( null != onfinish ) onfinish(entry.asset);
				return done;
			}

			// 読込中
			Pending pending;
			if ( loading.TryGetValue(filename, out pending) )
			{
				if ( count_up ) pending.count++;
				if ( null != onfinish ) pending.callbacks.Add(onfinish);
				return pending.state;
			}

			// 読込開始
			pending = new Pending();
			if ( null != onfinish ) pending.callbacks.Add(onfinish);
			loading.Add(filename, pending);

			IAssetAsyncLoader loader = raw ? CreateRawLoader(filename) : CreateLoader(filename);
			var progress = loader as IAssetLoadState;
			if ( null != progress ) progress.OnProgress += (float p) => { if ( !pending.finished ) pending.state.Report(p); };
			loader.OnFinish += (IAsset asset) =>
			{
				if ( pending.starting && !string.IsNullOrEmpty(asset.error) )
				{
					// A failure is reported later, never while the caller is still starting it.
					executor.AddTask(new DeferredCall(() => Finish(pool, loading, filename, pending, asset)));
					return;
				}
				Finish(pool, loading, filename, pending, asset);
			};

			pending.starting = true;
			loader.Load();
			pending.starting = false;
			return pending.state;
		}

		IAssetAsyncLoader CreateLoader(string filename)
		{
			Hash128 hash = new Hash128();
			if ( null != _hashes && !_hashes.TryGetValue(filename, out hash) )
			{
				// The manifest does not list it: it is built into the application.
				return new UnityAssetLoader(executor, filename);
			}
			return new AssetDownloader(executor, _bundlePath, filename, _versionKey, hash);
		}

		IAssetAsyncLoader CreateRawLoader(string filename)
		{
			return new RawCacheLoader(executor, _rawPath, filename, _versionKey);
		}

		void Finish(Dictionary<string, AssetPoolEntry> pool, Dictionary<string, Pending> loading
					, string filename, Pending pending, IAsset asset)
		{
			if ( pending.finished ) return;
			pending.finished = true;

			Pending current;
			if ( loading.TryGetValue(filename, out current) && current == pending ) loading.Remove(filename);

			if ( string.IsNullOrEmpty(asset.error) )
			{
				if ( 0 < pending.count )
				{
					var entry = new AssetPoolEntry(asset);
					entry.count = pending.count;
					pool[filename] = entry;
				}
				else
				{
					// Every reference was given back while it was loading.
					asset.Unload();
				}
			}
			else
			{
				Debug.LogWarning("AssetPool :: " + asset.error);
			}

			pending.state.Report(1.0F);
			foreach ( var callback in pending.callbacks ) callback(asset);
		}

		bool Release(Dictionary<string, AssetPoolEntry> pool, Dictionary<string, Pending> loading, string filename)
		{
			AssetPoolEntry entry;
			if ( pool.TryGetValue(filename, out entry) )
			{
				entry.count--;
				if ( entry.count <= 0 )
				{
					entry.asset.Unload();
					pool.Remove(filename);
				}
				return true;
			}
			Pending pending;
			if ( loading.TryGetValue(filename, out pending) )
			{
				pending.count--;
				return true;
			}
			return false;
		}
	}	//	AssetPool
}	//	Engine.Platform.Unity.Asset
