/*
 * Loads a prefab from Resources by prefabPath and places the instance under this object's parent.
 * If the instance carries a SceneObject, that object gets this object's scene path and id and
 * calls back this object's OnUnLoad on unload. With autoDestroy set, OnUnLoad destroys the
 * instance, so LoadGameObject must have run first.
 */
using UnityEngine;
using System.Collections;

namespace SceneSuite
{
	public class ResourceSceneObject : SceneObject
	{

		public string prefabPath;
		public bool autoDestroy;

		protected GameObject _loadedAsset;
		protected SceneObject _sceneObject;

		void Start()
		{

		}

		public override IEnumerator OnUnLoad()
		{
			if(autoDestroy){
				_sceneObject.autoActive = false;
				this.Regist(sceneId);
				Destroy(_sceneObject.gameObject);
				_loadedAsset = null;
			}

			yield break;
		}

		public virtual GameObject LoadGameObject()
		{
			_loadedAsset = Resources.Load<GameObject>(prefabPath);
			GameObject gameObject = (GameObject)Object.Instantiate(_loadedAsset);

			_sceneObject = gameObject.GetComponent<SceneObject>();
			if(_sceneObject != null){
				_sceneObject.scenePath = this.scenePath;
				_sceneObject.Regist(sceneId);
				_sceneObject.onUnload.Add(new SceneEventDelegate(this, "OnUnLoad"));
			}
			
			// Setting transform.parent keeps the world transform and so can change localScale, so
			// the prefab's own local scale is saved first and restored after reparenting.
			Vector3 basescale = gameObject.transform.localScale;
			gameObject.transform.parent = this.gameObject.transform.parent;
			gameObject.SetActive(true);
			gameObject.transform.localScale = basescale;
			
			return gameObject;
		}
	}
}
