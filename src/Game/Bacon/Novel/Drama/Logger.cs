/*
 * Backlog panel placed under the singleton DialogView. It starts hidden; Init shows the dialog and
 * sets the panel's alpha to 1, and AddLine clones the inactive lineSrc template into the scroll
 * view for each line. The close button hides the panel and raises onInactive, whose handler added
 * in Awake hides the DialogView.
 */
using DG.Tweening;
using Engine.Platform.Unity;
using Game.Bacon.View;
using UI = Engine.Platform.Unity.NGUI;

namespace Game.Bacon.Novel.Drama {
    using System;
    using UnityEngine;
    
    public class Logger : UI.InteractionView {
        public LogItemView lineSrc;
        public UI.InteractionView close;

        [SerializeField]
        private UIScrollView _scroll;
        private float _currentOffset;

        public event Action onInactive;

        protected override void Awake() {
            base.Awake();

            gameObject.AddComponent<LayerInherit>();
            gameObject.transform.parent = SingletonBehaviour<DialogView>.instance.gameObject.transform;

            close.tappedAction += (obj) => {
                alpha = 0;
                Inactive();
                onInactive();
            };

            onInactive += () => {
                SingletonBehaviour<DialogView>.instance.Hide();
            };

            Inactive();
            // The template stays inactive; each clone is activated in AddLine once its content is
            // set.
            lineSrc.Inactive();
            alpha = 0f;
        }

        public void Init() {
            SingletonBehaviour<DialogView>.instance.Show();
            alpha = 1f;
        }

        public void AddLine(string label, string message, string voice) {
            var line = VelroViaBehaviour.InstantiateTo(lineSrc.gameObject, _scroll.gameObject);

            var item = line.GetComponent<LogItemView>();
            float backgroundHeight = item.SetLine(label, message, voice);

            item.gameObject.SetActive(true);

            // Every child, the new row included, moves up by the new row's height, so the list
            // grows upward as rows are added.
            foreach(Transform tr in _scroll.transform) {
                tr.transform.localPosition += Vector3.up * backgroundHeight;
            }

            // Running total of the heights of all added rows.
            _currentOffset += backgroundHeight;
        }
    }
}
