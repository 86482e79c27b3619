using Engine.Common;
using System.Collections.Generic;
using UnityEngine;

namespace Engine.Platform.Unity.Asset
{
	/// <summary>
	/// A singleton registry that maps scene paths to request descriptions and starts the matching
	/// description's requests on demand.
	/// </summary>
	public class SceneAssetRequester : Singleton<SceneAssetRequester>
	{
		private SceneAssetRequester()
		{
		}

		public void AddDescription(string scenePath, ISceneAssetRequestDescription desc)
		{
			// Dictionary.Add throws on a duplicate key, so each scene path can be registered only
			// once.
			this._descriptions.Add(scenePath, desc);
		}

		public void RequestAsset(string scenePath, bool asPreRequest, ISceneAssetEventHandler eventHander)
		{
			if (!this._descriptions.ContainsKey(scenePath))
			{
				Debug.LogWarning(scenePath + " has no scene asset");
				// An unknown scene still ends the request, with a null description, so the caller
				// is not left waiting.
				eventHander.OnEndAllAssetRequests(null);
				return;
			}
			ISceneAssetRequestDescription sceneAssetRequestDescription = this._descriptions[scenePath];
			sceneAssetRequestDescription.Request(asPreRequest, eventHander);
		}

		private Dictionary<string, ISceneAssetRequestDescription> _descriptions = new Dictionary<string, ISceneAssetRequestDescription>();
	}
}
