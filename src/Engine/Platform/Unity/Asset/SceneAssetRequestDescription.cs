using Engine.Common;
using ModelSuite;
using System;

namespace Engine.Platform.Unity.Asset
{
	/// <summary>
	/// Links one scene to a model request of type MODELTYPE and an optional list of asset bundles,
	/// and tells a handler when both are done. Request clears two completion flags and queues each
	/// bundle path in an AssetRequestContainer, whose completion callback sets the bundle flag. It
	/// then asks the AssetPool for the model, whose callback sets the model flag. Whichever of the
	/// two callbacks runs second raises OnEndAllAssetRequests. asPreRequest chooses LoadAssets or
	/// FetchAssets and is also passed to the pool.
	/// </summary>
	public class SceneAssetRequestDescription<MODELTYPE> : ISceneAssetRequestDescription where MODELTYPE : RESTModel
	{
		public SceneAssetRequestDescription(TaskExecutor executor, string[] modelParams, string[] assetBundleList)
		{
			this._executor = executor;
			this._modelParams = modelParams;
			this._assetBundleList = assetBundleList;
			if (this._modelParams == null)
			{
				// A null parameter list becomes an empty array, so the pool always receives an
				// array.
				this._modelParams = new string[0];
			}
		}

		private void OnFinishAllAssetRequests()
		{
			this._isFinishAssetBundleRequest = true;
			if (this._isFinishModelRequest)
			{
				this.eventHander.OnEndAllAssetRequests(this);
			}
		}

		private void OnFinishModelRequest(IAsset asset)
		{
			this.eventHander.OnEndModelRequest(asset);
			this._isFinishModelRequest = true;
			if (this._isFinishAssetBundleRequest)
			{
				this.eventHander.OnEndAllAssetRequests(this);
			}
		}

		private void OnFinishAssetBundleRequest(IAsset asset)
		{
			this.eventHander.OnEndAssetBundleRequest(asset);
		}

		public ISceneAssetEventHandler eventHander { get; private set; }

		public void Request(bool asPreRequest, ISceneAssetEventHandler handler)
		{
			// Both flags are cleared so the same description can be requested again for a later
			// scene load.
			this._isFinishModelRequest = false;
			this._isFinishAssetBundleRequest = false;
			// The handler is stored before any request starts, because both callbacks use it.
			this.eventHander = handler;
			if (this._assetBundleList != null && this._assetBundleList.Length > 0)
			{
				this._assetRequestConainer = new AssetRequestContainer(this._executor, new Action(this.OnFinishAllAssetRequests));
				string[] assetBundleList = this._assetBundleList;
				for (int i = 0; i < assetBundleList.Length; i++)
				{
					string assetPath = assetBundleList[i];
					this._assetRequestConainer.AddRequest(assetPath, this.eventHander);
				}
				if (asPreRequest)
				{
					AssetPoolHelper.LoadAssets(this._assetRequestConainer);
				}
				else
				{
					AssetPoolHelper.FetchAssets(this._assetRequestConainer);
				}
			}
			else
			{
				// With no bundles, this flag counts as already finished, so the model callback
				// alone ends the request.
				this._isFinishAssetBundleRequest = true;
			}
			// The model is requested last, so the bundle flag is already settled if this callback
			// runs during the call.
			Singleton<AssetPool>.instance.Request<MODELTYPE>(this._modelParams, new Action<IAsset>(this.OnFinishModelRequest), asPreRequest);
		}

		private TaskExecutor _executor;

		private string[] _modelParams;

		private string[] _assetBundleList;

		private AssetRequestContainer _assetRequestConainer;

		private bool _isFinishModelRequest;

		private bool _isFinishAssetBundleRequest;
	}
}
