using System.Collections.Generic;
using UnityEngine;

namespace SceneSuite
{
	public class HistoryManager
	{
		// Target class.
		private SceneMediator _target;

		// Store transition data.
		private List<SceneId> _items;

		// Position indicates the current SceneId of SceneMediator existing index.
		private int _position;

		// Flag of saving or not. if the flag is true then not save.
		private bool _lock;

		// Scene of preparing.
		private SceneId _preparSceneId;
			
		//=== Constructor. ===/
		public HistoryManager (SceneMediator target)
		{
			this._target = target;
			this._items = new List<SceneId> ();
		}

		public SceneMediator target {
			get { return this._target; }
		}

		public List<SceneId> items {
			get { return this._items; }
		}

		public int position {
			get { return this._position; }
		}

		/*
		 * Goto specified index.
		 */
		public void Go (int position)
		{
			// An out-of-range index only logs a warning.
			if (position < 0 || this._items.Count - 1 < position) {
				Debug.LogWarning ("<Out Of History>");
				return;
			}

			this._Go (position);
		}

		private void _Go (int position)
		{
			this._position = position;
			// The lock stops PrepearHistory and SaveHistory from recording moves made through
			// history itself.
			this._lock = true;
			this._target.Goto (this._items [position], false);
			this._lock = false;
		}

		/*
		 * Foward.
		 */
		public void Foward ()
		{
			// Clamped to the last index; at the end that is the current scene, which Goto ignores.
			this._Go (Mathf.Min (this._position + 1, this._items.Count - 1));
		}

		/*
		 * Back
		 */
		public void Back ()
		{
			this._Go (Mathf.Max (0, this._position - 1));
		}

		/*
		 * return debug text.
		 */
		public override string ToString ()
		{
			return "<HistoryManager>" + this.DumpHistory ();
		}

		/*
		 * Save History.
		 * @see SceneMediator.Goto
		 */
		internal void SaveHistory ()
		{
			if (this._lock) {
				return;
			}
			if (this._preparSceneId == null) {
				return;
			}

			// Same scene as the last entry: no duplicate is added, the position moves to the end.
			if (0 < _items.Count && _preparSceneId.Equals(_items[_items.Count - 1])) {
				_preparSceneId = null;
				_position = _items.Count - 1;
				return;
			}

			// Recorded only if the prepared id still equals the mediator's destination.
			if (this._preparSceneId.Equals (this._target.destinedSceneId)) {
				// If asynchronous,
				// only last of _items to back to an existing observed process in async process,
				// that is not Goto() method.
				if (this._position < (this._items.Count - 1)) {
					// A new scene after going back drops the forward entries. Example: A,B,C at
					// position 0, then D gives A,D.
					this._items = this._items.GetRange (0, this._position + 1);
				}

				this._items.Add (this._preparSceneId);
			}

			// Clear.
			this._preparSceneId = null;
			this._position = this._items.Count - 1;
		}

		/*
		 * Prepare History.
		 * @see SceneMediator.Goto
		 */
		internal void PrepearHistory ()
		{
			if (this._lock) {
				return;
			}
			this._preparSceneId = this._target.destinedSceneId.Clone ();
		}

		private string DumpHistory ()
		{
			string dump = string.Empty;
			int i = 0;
			foreach(SceneId scene in _items) {
				dump += i.ToString() + ":" + scene.path + " > ";
				i++;
			}
			if (dump.Length > 0) {
				// Removes the trailing " > ".
				dump = dump.Substring(0, dump.Length - 3);
			}
			return dump;
		}
	}
}
