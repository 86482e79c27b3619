/*
 * Scene proxy that instantiates its scene prefab from Resources, hands its fader, fade duration
 * and interaction camera to a BaseSceneObject, registers the scene and places the instance under
 * the proxy's parent.
 */
using SceneSuite;
using UnityEngine;

namespace Game.Scene {
    /// <summary>
    /// Resourcesからシーンを生成し、フェード設定を引き継がせる
    /// </summary>
    public class SceneObjectProxy : ResourceSceneObject {
        public UISprite fader;
        public UICamera interactionCamera;
        public float fadeDuration = 0.3f;

        public override GameObject LoadGameObject() {
            _loadedAsset = Resources.Load<GameObject>(prefabPath);
            GameObject sceneInstance = Instantiate<GameObject>(_loadedAsset);
            _sceneObject = sceneInstance.GetComponent<SceneObject>();

            if (_sceneObject is BaseSceneObject) {
                BaseSceneObject baseScene = _sceneObject as BaseSceneObject;
                baseScene.fader = fader;
                baseScene.fadeDuration = fadeDuration;
                baseScene.interactionCamera = interactionCamera;
            }

            if (_sceneObject != null) {
                _sceneObject.scenePath = scenePath;
                // Registers under this proxy's sceneId and has the scene's unload event call this
                // proxy's OnUnLoad by name.
                _sceneObject.Regist(sceneId);
                _sceneObject.onUnload.Add(new SceneEventDelegate(this, "OnUnLoad"));
            }

            Vector3 localScale = sceneInstance.transform.localScale;
            // Reparenting in Unity preserves world scale, which changes localScale. That is why
            // the prefab's value is saved above and restored afterwards.
            sceneInstance.transform.parent = gameObject.transform.parent;
            sceneInstance.SetActive(true);
            sceneInstance.transform.localScale = localScale;
            return sceneInstance;
        }
    }
}
