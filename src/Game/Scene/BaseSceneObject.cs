/*
 * Scene transition that preloads assets behind a fade. OnGoto picks the scene one level deeper
 * toward the destination, blocks input and preloads that scene through a private handler while the
 * fader goes opaque, then restores input once both have finished. OnLoad does the same for this
 * scene's own path, using the object itself as handler, and fades the fader back to transparent.
 */
using System.Collections;
using Engine.Common;
using Engine.Platform.Unity;
using Engine.Platform.Unity.Asset;
using SceneSuite;

namespace Game.Scene {
    /// <summary>
    /// シーン遷移時にアセットを先読みし、フェードを行うシーン
    /// </summary>
    public class BaseSceneObject : SceneObject, ISceneAssetEventHandler {
        public UISprite fader;
        public UICamera interactionCamera;
        protected bool _isEndPreload;
        public float fadeDuration = 0.3f;

        public override IEnumerator OnGoto() {
            SceneMediator mediator = SceneMediator.GetInstance();
            SceneId nextSceneId;
            if (mediator.currentSceneId.IsRoot()) {
                // From the root, the next scene is the first segment of the destination. Otherwise
                // it is one segment deeper than the current id: a current length of 2 with a
                // destination of length 4 gives the first 3 segments.
                nextSceneId = mediator.destinedSceneId.Slice(0, 1);
            } else {
                nextSceneId = mediator.destinedSceneId.Slice(0, mediator.currentSceneId.length + 1);
            }

            if (interactionCamera != null) {
                UICameraExtension.setEnableAllInteractions(interactionCamera, false);
            }
            _isEndPreload = false;

            // A separate handler keeps this preload's completion apart from _isEndPreload, which
            // is what OnLoad waits on.
            PreloadEventHandler handler = new PreloadEventHandler();
            Singleton<SceneAssetRequester>.instance.RequestAsset(nextSceneId.path, true, handler);

            ITweenObject tween = null;
            if (fader != null) {
                // Alpha 1 covers the screen. Without a fader, tween stays null and the second wait
                // is skipped.
                tween = TransitionFactory.UISpriteAlpha(fader, 1f, fadeDuration, null, null);
            }

            while (!handler.isEndPreload) {
                yield return null;
            }
            while (tween != null && !tween.isTweenEnd) {
                yield return null;
            }

            if (interactionCamera != null) {
                UICameraExtension.setEnableAllInteractions(interactionCamera, true);
            }
        }

        public override IEnumerator OnLoad() {
            if (interactionCamera != null) {
                UICameraExtension.setEnableAllInteractions(interactionCamera, false);
            }
            // Cleared before the request so that a true left over from an earlier load cannot end
            // the wait early.
            _isEndPreload = false;

            Singleton<SceneAssetRequester>.instance.RequestAsset(scenePath, false, this);

            ITweenObject tween = null;
            if (fader != null) {
                tween = TransitionFactory.UISpriteAlpha(fader, 0f, fadeDuration, null, null);
            }

            // Set by OnEndAllAssetRequests. An override that neither sets it nor calls the base
            // leaves this loop running forever.
            while (!_isEndPreload) {
                yield return null;
            }
            while (tween != null && !tween.isTweenEnd) {
                yield return null;
            }

            if (interactionCamera != null) {
                UICameraExtension.setEnableAllInteractions(interactionCamera, true);
            }
        }

        public virtual void OnEndModelRequest(IAsset response) {
        }

        public virtual void OnEndAssetBundleRequest(IAsset response) {
        }

        public virtual void OnEndAllAssetRequests(ISceneAssetRequestDescription desc) {
            _isEndPreload = true;
        }

        private class PreloadEventHandler : ISceneAssetEventHandler {
            public bool isEndPreload;

            public virtual void OnEndModelRequest(IAsset response) {
            }

            public virtual void OnEndAssetBundleRequest(IAsset response) {
            }

            public virtual void OnEndAllAssetRequests(ISceneAssetRequestDescription desc) {
                isEndPreload = true;
            }
        }
    }
}
