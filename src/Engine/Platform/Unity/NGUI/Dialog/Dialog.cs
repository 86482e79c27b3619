/*
 * Base dialog behaviour on an NGUI panel. Show and Dismiss enable a blocking collider, run their
 * before-hooks and the animation's Prepare, then play an optional DialogAnimation. When the
 * animation completes, or at once when there is none, the collider is disabled and the
 * after-events fire. Confirm and Cancel only raise their handlers, which chained helpers fill,
 * including ones that pop DialogStack. SetButton chooses between the authored buttons, one centred
 * button or none.
 */
using UnityEngine;
using System;

using Engine.Common;

namespace Engine.Platform.Unity.NGUI.Dialog {
    public class Dialog : MonoBehaviour {

        /// <summary>
        /// Taken from the same GameObject in Awake unless a subclass set it first; alpha and depth
        /// read and write it.
        /// </summary>
        protected UIPanel _panel;

		public UILabel    titleLabel = null;
		public UILabel    messageLabel = null;
        public UISprite   backgroundSprite = null;
        public UISprite   baseSprite = null;
        public UIPanel    contentPanel = null;

		public EventHandler<EventData> onBeforeShow  = null;
        public EventHandler<EventData> onAfterShow   = null;
        public EventHandler<EventData> onBeforeDismiss = null;
        public EventHandler<EventData> onAfterDismiss = null;
        public EventHandler<EventData> onConfirm = null;
        public EventHandler<EventData> onCancel = null;

        // private
        private DialogAnimation _showAnimation = null;
        private DialogAnimation _dismissAnimation = null;

        //public
        public    UIButton   confirmButton = null;
        public    UILabel    confirmLabel = null;
        public    UIButton   cancelButton = null;
        public    UILabel    cancelLabel = null;

	    public    DialogContent content = null;

        // private
        [SerializeField] private BoxCollider _block = null;

        /// <summary>
        /// Reads the blocking collider: true once a Show or Dismiss transition has finished and the
        /// collider is off, false while one is running.
        /// </summary>
        [SerializeField]
        public bool IsShowing {
            get {
                return !_block.enabled;
            }
        }

        // 初期化
        protected virtual void Awake() {
			if(null == _panel) {
				_panel = GetComponent<UIPanel>();
			}
		}

        protected virtual void Start() {
        }

        protected virtual void OnDestroy() {
        }
        
        public float alpha {
        	get {
        		return _panel.alpha;
        	}
        	set {
				_panel.alpha = value;
			}
        }
        
        public int depth {
        	get {
        		return _panel.depth;
        	}
        	set {
				_panel.depth = value;
			}
        }

        // Show
        public virtual void Show() {

            // The collider goes on first so input is blocked for the whole transition.
            _block.enabled = true;

            if(null != onBeforeShow) {
                onBeforeShow(this, null);
            }

            // Prepare runs before Play so the animation can set its starting state.
            if(null != _showAnimation) {
                _showAnimation.Prepare();
            }

            if(null == _showAnimation) {
                // With no animation the completion runs synchronously inside Show.
                OnShowTweenComplete();
            } else {
                _showAnimation.Play(OnShowTweenComplete);
            }
        }

        // Dismiss
        public virtual void Dismiss() {
            _block.enabled = true;

            // Content is told before the dismiss animation starts; onBeforeDismiss is not raised
            // here.
            if (null != content) {
                content.OnBeforeDismiss();
            }

            if (null != _dismissAnimation) {
                _dismissAnimation.Prepare();
            }

            if(null == _dismissAnimation) {
                OnDismissTweenComplete();
            } else {
                _dismissAnimation.Play(OnDismissTweenComplete);
            }

        }

        // Remove
        public virtual void Remove() {
            // Destroys the GameObject, which Unity finishes at the end of the frame, with no
            // dismiss animation or events.
            GameObject.Destroy(gameObject);
        }

        // Confirm
        public void Confirm(EventData e = null) {
            if(null != onConfirm) {
                onConfirm(this, e);
            }

        }

        // Cancel
        public void Cancel(EventData e = null) {
            if(null != onCancel) {
                onCancel(this, e);
            }
        }

        public void SetMessage(string message) {
    	if(null != messageLabel) {
            messageLabel.text = message;
        }
    }

        public void SetTitle(string title) {
            if (null != titleLabel) {
                titleLabel.text = title;
            }
        }

        // Set Button
        public void SetButton(ConfirmStyle confirm_type) {
            switch (confirm_type) {
                case ConfirmStyle.DIALOG:
                    break;

                case ConfirmStyle.POPUP:
                    if (null != confirmButton) {
                        // POPUP moves confirm to x 0, keeping its y, and hides cancel, leaving one
                        // centred button. DIALOG leaves the layout as authored.
                        confirmButton.transform.localPosition = new Vector3(0, confirmButton.transform.localPosition.y, 0);
                    }
                    if (null != cancelButton) {
                        cancelButton.gameObject.SetActive(false);
                    }
                break;

                case ConfirmStyle.None:
                    if (null != confirmButton) {
                        confirmButton.gameObject.SetActive(false);
                    }
                    if (null != cancelButton) {
                        cancelButton.gameObject.SetActive(false);
                    }
                break;
            }
        }

        public void SetContent(GameObject go) {
            if (null == go) {
                return;
            }

            // Passing false keeps the content's local values so it lands at its authored position
            // inside the panel; its scale is then forced to one.
            go.transform.SetParent(contentPanel.transform, false);
            go.transform.localScale = Vector3.one;
        }

        // Set ShowAnimation
        public void SetShowAnimation(DialogAnimation animation) {
            _showAnimation = animation;
        }

        // Set DismissAnimation
        public void SetDismissAnimation(DialogAnimation animation) {
            _dismissAnimation = animation;
        }

        public void EnableConfirm() {
            confirmButton.isEnabled = true;
            // The collider is toggled too, so a disabled button gets no touch events, not just a
            // disabled look.
            confirmButton.GetComponent<Collider>().enabled = true;
        }

        public void DisableConfirm() {
            confirmButton.isEnabled = false;
            confirmButton.GetComponent<Collider>().enabled = false;
        }

        //poup閉じるをDialogに登録
        public Dialog OnConfirmEvent(Action onconfirm) {
            if(null == onconfirm) {
                return this;
            }
            // Wraps a no-argument action as a handler that ignores sender and data; a null action
            // is skipped rather than added.
            onConfirm += (s, e) => { onconfirm(); };
            return this;
        }

        public Dialog OnConfirmEvent(EventHandler<EventData> onconfirm) {
            onConfirm += onconfirm;
            return this;
        }

        public Dialog OnConfirmPop() {
            // Confirming then pops one dialog from DialogStack.
            return OnConfirmEvent(DialogStack.instance.Pop);
        }

        public Dialog OnConfirmPop(int count) {
            // The count is captured in the lambda; for example OnConfirmPop(2) pops two dialogs on
            // confirm.
            return OnConfirmEvent(() => DialogStack.instance.Pop(count));
        }

        public Dialog OnCancelEvent(Action oncancel) {
            if(null == oncancel) {
                return this;
            }
            onCancel += (s, e) => { oncancel(); };
            return this;
        }

        public Dialog OnCancelEvent(EventHandler<EventData> oncancel) {
            onCancel += oncancel;
            return this;
        }

        public Dialog OnCancelPop() {
            return OnCancelEvent(DialogStack.instance.Pop);
        }

        public Dialog OnCancelPop(int count) {
            return OnCancelEvent(() => DialogStack.instance.Pop(count));
        }

        // OnShow Comlete
        private void OnShowTweenComplete() {
            // Unblocks input, then raises onAfterShow before content.OnAfterShow.
            _block.enabled = false;
            if(null != onAfterShow) {
                onAfterShow(this, null);
            }

            if (null != content) {
                content.OnAfterShow();
            }
        }

        // OnDismiss Comlete
        private void OnDismissTweenComplete() {
            // Input is unblocked before onAfterDismiss runs.
            _block.enabled = false;
            if(null != onAfterDismiss) {
                onAfterDismiss(this, null);
            }
        }

    }
}
