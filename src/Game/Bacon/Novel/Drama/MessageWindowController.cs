/*
 * Tracks the message windows currently on screen, keyed by name. Create clones the WindowTextView
 * template under a parent and registers it, and Show makes one window current, gives it a new line
 * and passes on the auto-advance flag. A window removes its own key when its onFinish fires at the
 * end of its closing transition. Setting auto to false raises onAutoEnd, so a handler must be
 * attached before auto is ever turned off.
 */
using UnityEngine;

namespace Game.Bacon.Novel.Drama {
    using System.Collections.Generic;
    using System;
    
    public class MessageWindowController {
        public Dictionary<string, WindowTextView> _dict;
        private WindowTextView _src;
        private Transform _parent;
        private WindowTextView _current;
        private bool _read;
        private bool _auto;
        public event Action onAutoEnd;

        public MessageWindowController(WindowTextView _src, Transform _parent) {
            this._src = _src;
            this._parent = _parent;
            _read = false;
            _dict = new Dictionary<string, WindowTextView>();
        }

        public bool read {
            get {
                return _read;
            }
            set {
                _read = value;
            }
        }

        public bool auto {
            get {
                return _auto;
            }
            set {
                _auto = value;

                // Only the current window is updated; a window shown later gets the flag from
                // Show.
                if(null != _current) {
                    _current.auto = _auto;
                }

                if(false == _auto) {
                    onAutoEnd();
                }
            }
        }

        public bool Contains(string key) {
			// Null or empty keys are reported as absent rather than passed to ContainsKey, which
			// throws on null.
			if(string.IsNullOrEmpty(key)) {
				return false;
			}

			return _dict.ContainsKey(key);
		}

		/// <summary>
		/// Fetch and Show index the dictionary directly, so a missing key throws
		/// KeyNotFoundException; callers check Contains first.
		/// </summary>
		public WindowTextView Fetch(string key) {
            return _dict[key];
        }

		public WindowTextView Create(string key) {
            WindowTextView tex = _src.Clone<WindowTextView>(_parent.gameObject);
            tex.transform.localPosition = Vector3.zero;
            tex.key = key;
            tex.onFinish += RemoveAction(key);
            // Dictionary.Add throws on a key that is already present, so a key can only be reused
            // after its window has finished or Remove was called.
            _dict.Add(key, tex);

            return tex;
        }

        private Action RemoveAction(string key) {
            return () => {
                _dict.Remove(key);
            };
        }

		public void Remove(string key) {
            // Remove clears the current window even when the key names a different one.
            _current = null;
            _dict.Remove(key);
        }

        public void Show(string key, string label, string message, bool voice, bool terminal, Action onprocess) {
            _current = _dict[key];
			_current.onProcess = onprocess;

			// onProcess is set before Show so the window can call it when the line advances. auto
			// is applied after Show has reset the window's typing state, so the auto tap waits for
			// typing to finish.
			_current.Show(label, message, voice, terminal);
            _current.auto = _auto;
        }
    }
}
