/*
 * Downloads an AssetBundle through Unity's cache-or-download call, then loads the bundle's first
 * named asset asynchronously, driven frame by frame by a TaskExecutor. Load starts the request and
 * registers the task; Execute runs the WWW stage until _req exists, then the bundle stage. Every
 * ending sets _finished, turning status to End so the executor drops the task, and hands OnFinish
 * a CachedAsset or a NullAsset with an error message. Progress maps the two stages onto 0 to 0.5
 * and 0.5 to 1.
 */
using UnityEngine;
using System;

namespace Engine.Platform.Unity.Asset
{
	using Engine.Common;

	/// <summary>
	/// ダウンロード機能付きの非同期アセットローダ
	/// </summary>
	public class AssetDownloader : IAssetAsyncLoader, IAssetLoadState, ITask
	{
		TaskExecutor		_executor;
		string				_basepath;
		string				_path;
		string				_version;
		Hash128				_hash;

		WWW					_www;
		AssetBundleRequest	_req;
		bool				_finished	= false;
		/// <summary>
		/// Seconds without download progress allowed before giving up; counted down with unscaled
		/// time and reset to 5 whenever progress moves.
		/// </summary>
		float				_timeout	= 5;
		float				_recentProgress;

		/// <summary>
		/// AssetDownloader を構築します。
		/// </summary>
		public AssetDownloader(TaskExecutor executor, string basepath, string filename, string version_key, Hash128 hash)
		{
			_executor	= executor;
			_basepath	= basepath;
			_path		= filename;
			_version	= version_key;
			_hash		= hash;
		}

		/// <summary>
		/// ロードが完了した時のイベント
		/// </summary>
		public event Action<IAsset>		OnFinish;

		/// <summary>
		/// 進捗を報告するイベント
		/// </summary>
		public event Action<float>		OnProgress;

		/// <summary>
		/// AssetBundleをWWWを利用して非同期ロードします。
		/// </summary>
		private void LoadWWWExecute()
		{
			// 進捗を報告
			if ( OnProgress != null ) OnProgress(progress);

			// ロードが完了したかどうか
			if ( _www.isDone )
			{
				// ロードがエラーになったら中断
				if ( null != _www.error )
				{
					// Each failure path reports a NullAsset, marks the task finished and disposes
					// the WWW, so later Execute calls return at once.
					OnFinish(new NullAsset(_path, _www.url + " : " + _www.error));
					_finished = true;
					_www.Dispose();
					return;
				}

				// もしAssetBundleがnullならば中断
				if ( null == _www.assetBundle )
				{
					OnFinish(new NullAsset(_path, "null AssetBundle : " + _path));
					_finished = true;
					_www.Dispose();
					return;
				}

				// アセットがなければ中断
				if ( 0 == _www.assetBundle.GetAllAssetNames().Length )
				{
					OnFinish(new NullAsset(_path, "null AssetBundle included : " + _path));
					_finished = true;
					_www.Dispose();
					return;
				}

				//AssetBundleから非同期ロードを開始
				_req = _www.assetBundle.LoadAssetAsync(_www.assetBundle.GetAllAssetNames()[0]);

				// 完了したが非同期ロードを開始できないのは理論上おかしいので、
				// 一応ここで更新して状態を進める
				LoadBundleExecute();
			}
			else
			{
				// 前回の進捗度から変化がなかったら
				if( _www.progress - _recentProgress < Mathf.Epsilon )
				{
					// タイムアウトの判定を行う
					_timeout -= Time.unscaledDeltaTime;
				}
				else
				{
					// 前回から進捗してたらTimeoutの設定をリセットする
					_timeout	= 5.0F;
				}

				// 進捗度を更新
				_recentProgress	= _www.progress;

				// タイムアウトしたか
				if ( 0 > _timeout )
				{
					// With progress stalled and 0.1 s frames, _timeout drops from 5 below 0 after
					// about 51 frames, then the download is abandoned.
					_www.Dispose();
					_finished = true;
					OnFinish(new NullAsset(_path, "timed out : " + _path));
					return;
				}
			}
		}	//	LoadWWW()

		/// <summary>
		/// AssetBundleから非同期ロード
		/// </summary>
		private void LoadBundleExecute()
		{
			// 非同期ロード操作がなければ中断
			if (null == _req) return;

			// 進捗状況を報告
			if ( OnProgress != null ) OnProgress(progress);

			// Completes once progress reaches 1; Unload(false) frees the bundle but in Unity keeps
			// already loaded assets such as _req.asset alive.
			if( 1.0F <= _req.progress )
			{
				// ロードが完了したので終了
				_finished = true;

				// ロードが完了したイベント
				OnFinish(new CachedAsset(_path, _req.asset));

				// Unloadしておく
				_www.assetBundle.Unload(false);

				// WWW破棄
				_www.Dispose();
			}
		}	//	LoadBundleExecute()

		/// <summary>
		/// タスク実行
		/// </summary>
		public void Execute()
		{
			if ( _finished ) return;

			// Checking _req first means the WWW stage is never rerun once the bundle stage has
			// begun.
			if ( null != _req )
			{
				LoadBundleExecute();
			}
			else if ( null != _www )
			{
				LoadWWWExecute();
			}
		}	//	Execute()


		//============================================================
		//	Properties
		//============================================================
		/// <summary>
		/// 優先度
		/// </summary>
		public int priority { get { return 10; } }

		/// <summary>
		/// アセットの状態を取得します。
		/// </summary>
		public TaskStatus status
		{
			get{
				return _finished ? TaskStatus.End : TaskStatus.Execute;
			}
		}

		/// <summary>
		/// アセットロード完了
		/// </summary>
		public void Finish(IAsset asset_container)
		{
			OnFinish(asset_container);
		}

		/// <summary>
		/// アセットロード開始
		/// </summary>
		public void Load()
		{
			// The version goes into the query string and the hash to the cache lookup; calling
			// Execute right after registering runs the first check now rather than on the next
			// executor pass.
			_www = WWW.LoadFromCacheOrDownload( _basepath + _path + "?version=" + _version, _hash );
			_executor.AddTask(this);

			Execute();
		}	//	Load()

		/// <summary>
		/// ロード対象のパス
		/// </summary>
		public string path { get { return _path; } }

		/// <summary>
		/// エラー
		/// </summary>
		public string error { get { return _www.error; } }

		/// <summary>
		/// ロードの進捗
		/// </summary>
		public float progress
		{ 
			get {
				if ( _finished ) return 1.0F;
				// E.g. a download at 0.6 reports 0.3, and a bundle request at 0.4 reports 0.7.
				if ( null != _req ) return 0.5F + _req.progress / 2.0F;
				if ( null != _www ) return _www.progress / 2.0F;

				return 0;
			} 
		}

	}	//	AssetDownloader
}	//	Engine.Platform.Unity.Asset
