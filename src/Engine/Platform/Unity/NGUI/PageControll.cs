/*
 * Builds a horizontally paged carousel from a template view and a list of items, with one
 * indicator dot per page and left and right arrows. Init clones the template and a dot for each
 * item, then hooks drag, end-drag and tap callbacks on each clone. DragAction moves one page per
 * gesture and tweens every page to its new offset. It also recolours the dots, updates the arrows
 * and, if excludeNonCurrentCollider is set, leaves only the current page's collider enabled.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;
using Game;

namespace Engine.Platform.Unity.NGUI {
	public class PageControll : MonoBehaviour {
		[ SerializeField ]
		InteractionView _leftArrow = null;
		[ SerializeField ]
		InteractionView _rightArrow = null;
		[ SerializeField ]
		UISprite _dotIcon = null;
		const int dotSpan = 20;

		List<InteractionView> _items = null;
		List<UISprite> _icons = null;
		/// <summary>
		/// Index of the page shown at offset zero; stays within 0 to _items.Count - 1.
		/// </summary>
		int _currentIndex = 0;
		float _span = 450;
		/// <summary>
		/// Set when a page move starts and cleared only by an item's end-drag or an arrow release,
		/// so one gesture moves at most one page.
		/// </summary>
		bool _dragging = false;
		public bool excludeNonCurrentCollider = true;

		void Awake() {
			this._dotIcon.gameObject.SetActive(false);
			this._items = new List<InteractionView>();
			this._icons = new List<UISprite>();

			this._leftArrow.alpha = 0.0f;
			this._rightArrow.alpha = 0.0f;
		}

		/// <summary>
		/// An empty or null list destroys this carousel and returns early. Otherwise pages are laid
		/// out at index * span, starting from page 0.
		/// </summary>
		public void Init<TYPE>(InteractionView src, float span, List<TYPE> items, Action<InteractionView, TYPE> each_initialize, Action<InteractionView, TYPE> tappedAction) {
			if (null == items || items.Count == 0) {
				GameObject.Destroy(this.gameObject);
				return;
			}
			this._span = span;
			// The template is activated before cloning so the clones start active, and it is
			// deactivated again at the end.
			src.gameObject.SetActive(true);

			foreach (var it in items) {
				var instance = GameObject.Instantiate(src) as InteractionView;

				instance.transform.ResetTo(this.gameObject);
				instance.transform.localPosition = Vector2.right * _items.Count * this._span;
	
				var dot = GameObject.Instantiate(this._dotIcon) as UISprite;
				dot.transform.ResetTo(this.gameObject);
				dot.transform.localPosition = Vector2.right * this._items.Count * dotSpan;
				dot.transform.localPosition += this._dotIcon.transform.localPosition;
				dot.gameObject.SetActive(true);
				dot.color = new Color(0.3f, 0.3f, 0.3f, 1.0f);

				this._items.Add(instance);
				this._icons.Add(dot);

				instance.dragAction += DragAction;
				instance.endDragAction += EndDragAction;
				// The helper builds a separate closure for each clone, holding that clone and its
				// own item.
				instance.tappedAction += TappedAction(tappedAction, instance, it);
				each_initialize(instance, it);

			}

			// Arrow taps reuse DragAction with a fixed delta: positive steps back one page,
			// negative steps forward one.
			this._leftArrow.tappedAction += (obj) => { DragAction(new Vector2(10, 0)); };
			this._leftArrow.releasedAction += (obj)  => { _dragging = false; };
			this._rightArrow.tappedAction += (obj) => { DragAction(new Vector2(-10, 0)); };
			this._rightArrow.releasedAction += (obj) => { _dragging = false; };

			for (int i = 0 ; i < this._icons.Count ; i++) {
				// Shifts every dot left by half the row width so the row is centred. With 3 dots
				// at 0, 20 and 40, the shift is 10 * 2 = 20, giving -20, 0 and 20.
				this._icons[i].transform.localPosition += Vector3.left * (dotSpan / 2) * (this._icons.Count - 1);
			}
			// The lighter grey marks the current page; the others use the darker 0.3 grey.
			this._icons[0].color = new Color(0.5f, 0.5f, 0.5f, 1.0f);

			if (true == this.excludeNonCurrentCollider) {
				SetCollider();
			}
			src.gameObject.SetActive(false);
			this.UpdateArrow();
		}
		void DragAction(Vector2 delta) {
			if (this._dragging == true) {
				return;
			}
			this._dragging = true;
			// A negative x (dragging left) advances a page, unless the last page is already shown.
			if (delta.x < 0 && _currentIndex < this._items.Count - 1) {
				this._icons[this._currentIndex].color = new Color(0.3f, 0.3f, 0.3f, 1.0f);
				this._currentIndex ++;
				for (int i = 0 ; i < this._items.Count; i++) {
					// Each page tweens over 0.25 s to its offset from the current page. With span
					// 450 and current index 1, pages 0, 1 and 2 go to -450, 0 and 450.
					this._items[i].transform.DOLocalMoveX((i - _currentIndex) * this._span, 0.25f);
				}
				this._icons[this._currentIndex].color = new Color(0.5f, 0.5f, 0.5f, 1.0f);

				if (true == this.excludeNonCurrentCollider) {
					SetCollider();
				}
			}
			if (0 < delta.x && 0 < _currentIndex) {
				this._icons[this._currentIndex].color = new Color(0.3f, 0.3f, 0.3f, 1.0f);
				this._currentIndex --;
				for (int i = 0 ; i < this._items.Count; i++) {
					this._items[i].transform.DOLocalMoveX((i - _currentIndex) * this._span, 0.25f);
				}
				this._icons[this._currentIndex].color = new Color(0.5f, 0.5f, 0.5f, 1.0f);

				if (true == this.excludeNonCurrentCollider) {
					SetCollider();
				}
			}
			this.UpdateArrow();

		}
		/// <summary>
		/// Each arrow is hidden by alpha 0 at its end of the list, and both are hidden when there
		/// are no pages.
		/// </summary>
		void UpdateArrow() {
			if (this._items.Count == 0) {
				this._leftArrow.alpha = 0.0f;
				this._rightArrow.alpha = 0.0f;
				return;
			}
			this._leftArrow.alpha = 1.0f;
			this._rightArrow.alpha = 1.0f;

			if (this._currentIndex == 0) {
				this._leftArrow.alpha = 0.0f;
			}
			if (this._items.Count - 1 == this._currentIndex ) {
				this._rightArrow.alpha = 0.0f;
			}
		}
		void SetCollider() {
			for (int i = 0 ; i < this._items.Count; i++) {
				if (i != this._currentIndex) {
					this._items[i].GetComponent<Collider>().enabled = false;
				}
			}
			// Assumes every page clone has a Collider and at least one page exists.
			this._items[this._currentIndex].GetComponent<Collider>().enabled = true;
		}

		void EndDragAction(Vector2 delta) {
			this._dragging = false;
		}
		Action<UnityEngine.Object> TappedAction<TYPE>(Action<InteractionView, TYPE> action, InteractionView instance, TYPE item) {
			return (obj) => { action(instance, item); };
		}
	}
}
