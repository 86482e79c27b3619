/*
 * Shows queued text messages one at a time on a single label. Callers push MessageModel entries,
 * and Update starts UpdateMessage whenever nothing is showing and the queue is not empty. That
 * coroutine dequeues one entry, shows it, holds for its duration, then clears _isShow so a later
 * frame can take the next entry. Text stays on the label after its duration until it is replaced.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Engine.Platform.Unity;
using Engine.Platform.Unity.NGUI;
using UnityEngine;

namespace Game.Bacon.Puzzle.View {

    public class MessageQueue : InteractionView {

        private static string _prefabPath = "Prefabs/Puzzle/MessageQueue";

        private static GameObject _messageQueuePrefab;

        private bool _isShow;

        private Queue<MessageModel> _queue = new Queue<MessageModel>();

        public UILabel label;

        /// <summary>
        /// Loads the prefab from Resources on every call, instantiates it under parent and applies
        /// the label alignment; the prefab must carry a MessageQueue with label set.
        /// </summary>
        public static MessageQueue Create(GameObject parent = null, NGUIText.Alignment alignment = NGUIText.Alignment.Left) {
            _messageQueuePrefab = Resources.Load<GameObject>(_prefabPath);
            var obj = InstantiateTo(_messageQueuePrefab, parent);
            var view = obj.GetComponent<MessageQueue>();
            view.label.alignment = alignment;
            return view;
        }

        /// <summary>
        /// _isShow is set on UpdateMessage's first, synchronous step, so only one coroutine is
        /// started per message.
        /// </summary>
        private void Update() {
            if (!_isShow && _queue.Count > 0) {
                StartCoroutine(UpdateMessage());
            }
        }

        /// <summary>
        /// Enqueues the model as given, without the duplicate check or the clearing done by the
        /// string overload.
        /// </summary>
        public void PushMessage(MessageModel model) {
            _queue.Enqueue(model);
        }

        /// <summary>
        /// immediately drops all pending messages first but does not cut short the one on screen. A
        /// message equal to one still pending is ignored; the one on screen is already dequeued, so
        /// the same text can be queued again.
        /// </summary>
        public void PushMessage(string message, float duration = 1.0f, bool immediately = false) {
            if (immediately) {
                _queue.Clear();
            }
            if (ContainsMessage(message)) {
                return;
            }
            _queue.Enqueue(new MessageModel(message, duration));
        }

        public bool ContainsMessage(string message) {
            MessageModel[] list = _queue.ToArray();
            for(int i=0; i<list.Length; i++) {
                if (list[i].message.Equals(message)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Queue.Dequeue throws InvalidOperationException when the queue is empty; Update starts
        /// UpdateMessage only when Count &gt; 0.
        /// </summary>
        public MessageModel PopMessage() {
            return _queue.Dequeue();
        }

        /// <summary>
        /// Shows the next message at once, outside the timed cycle.
        /// </summary>
        public void NextMessage() {
            SetText(PopMessage().message);
        }

        public IEnumerator UpdateMessage() {
            _isShow = true;
            MessageModel message = PopMessage();
            SetText(message.message);
            yield return new WaitForSeconds(message.duration);
            _isShow = false;
        }

        private void SetText(string text) {
            if(label != null) {
                label.text = text;
            }
        }
    }

}
