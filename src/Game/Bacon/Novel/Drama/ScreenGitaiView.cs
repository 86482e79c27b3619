/*
 * Shows one of several textures while the user data's gitai flag is on. Awake applies the current
 * value, Start subscribes to changes, and OnDestroy unsubscribes. On each change every texture is
 * hidden, one is picked at random when the flag is on, and the optional collider is enabled or
 * disabled to follow the flag.
 */
using System;
using UI = Engine.Platform.Unity.NGUI;
using UnityEngine;
using Engine.Common;
using Game.Manager;

namespace Game.Bacon.Novel.Drama {
    public class ScreenGitaiView : MonoBehaviour {
        [SerializeField]
        private UITexture[] _tex;

        [SerializeField]
        private Collider _collider;

        private void Awake() {
            OnGitai(UserDataManager.instance.gitai);
        }
        
        void Start() {
            UserDataManager.instance.gitaiListener += OnGitai;
        }

        private void OnDestroy() {
            UserDataManager.instance.gitaiListener -= OnGitai;
        }

        private void OnGitai(bool gitai) {
            foreach(var tex in _tex) {
                tex.enabled = false;
            }

            if(gitai) {
                // _tex must hold at least one texture when gitai is on, because Next(0) returns 0,
                // which is out of range for an empty array.
                GetRandomTexture().enabled = true;
                if(null != _collider) {
                    _collider.enabled = true;
                }
            } else {
                if(null != _collider) {
                    _collider.enabled = false;
                }
            }
        }

        UITexture GetRandomTexture() {
            var rand = new System.Random();
            // Next(n) returns a value from 0 to n-1, so any texture in the array can be chosen.
            return _tex[rand.Next(_tex.Length)];
        }
    }
}
