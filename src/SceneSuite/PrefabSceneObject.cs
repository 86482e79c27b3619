using UnityEngine;

namespace SceneSuite
{
	/*
	 * Create gameObject. Load prefab and Instantiate.
	 */
	public class PrefabSceneObject : SceneObject
	{
		public GameObject prefab;

		public PrefabSceneObject ()
		{
		}

		public GameObject CreateGameObject ()
		{
			GameObject obj = (GameObject)GameObject.Instantiate (this.prefab);

			Debug.Log (this.scenePath);
			// The prefab must carry a SceneObject component, or this line throws.
			obj.GetComponent<SceneObject> ().Regist (this.sceneId);
				
			// preservate  scale.
			Vector3 scale = obj.transform.localScale;
			// parent under super.
			obj.transform.parent = this.gameObject.transform.parent;
			// Setting transform.parent keeps the world transform and changes localScale, so the
			// scale saved earlier is restored after.
			obj.SetActive (true);
			// preservate local scale.
			obj.transform.localScale = scale;

			return obj;
		}
	}
}
