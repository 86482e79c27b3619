/*
 * Fetches the asset bundle manifest with a WWW request that the constructor starts and registers
 * with the executor at priority 1, below the downloaders' 10. Once done, Execute loads the
 * AssetBundleManifest asset, passes it to onload and forwards the returned list as an array to
 * onupdate; every ending sets _finished so the executor removes the task.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Engine.Platform.Unity.Asset
{
	using Engine.Common;

	public class AssetManifestLoader : ITask
	{
		WWW												_www;
		bool											_finished = false;
		Func<AssetBundleManifest, List<string>>			_onLoad;
		Action<string[]>								_onUpdate;
		Action<string>									_onError;

		public AssetManifestLoader(TaskExecutor executor, string manifest_path
						, Func<AssetBundleManifest, List<string>> onload
						, Action<string[]> onupdate
						, Action<string> onerror)
		{
			_onLoad = onload;
			_onUpdate = onupdate;
			_onError = onerror;

			_www = new WWW(manifest_path);
			executor.AddTask(this);
		}

		public event Action<IAsset>	OnFinish;

		public void Execute()
		{
			if ( _finished ) return;
			if ( null == _www ) return;

			// エラー
			if ( _www.error != null && string.Empty != _www.error )
			{
				if ( _onError != null ) _onError(_www.error);
				// Errors are checked before isDone, so a failed request calls onerror and ends the
				// task without touching the bundle.
				Debug.LogWarning(_www.error + ":" + _www.url);
				// エラーになった時は処理を終了してレジューム出来るようにする。
				_finished = true;
				return;
			}

			// ロード完了
			if ( _www.isDone )
			{
				// AssetBundleの取得に失敗
				if ( null == _www.assetBundle )
				{
					Debug.LogWarning("AssetManifestLoader :: manifest not loaded");
					_finished = true;
					_www.Dispose();
					return;
				}

				AssetBundle bundle = _www.assetBundle;
				AssetBundleManifest manifest = bundle.LoadAsset("AssetBundleManifest") as AssetBundleManifest;
				_onUpdate( _onLoad(manifest).ToArray() );

				// Unload(false) frees the bundle while keeping the manifest object already loaded
				// from it.
				bundle.Unload(false);
				_www.Dispose();

				_finished = true;
			}

		}	//	Execute()

		//============================================================
		public int priority
		{
			get { return 1; }
		}

		public TaskStatus status
		{
			get{
				return _finished ? TaskStatus.End : TaskStatus.Execute;
			}
		}


	}	//	AssetManifestLoader
}	//	Engine.Platform.Unity.Asset
