using UnityEngine;
using System;
using System.Collections.Generic;

using Engine.Common;

namespace Engine.Platform.Unity.NGUI.Dialog {
    /// <summary>
    /// Stack of the dialogs on screen; the top one is in front. Dialogs are built by
    /// DialogFactory. The view is shown while the stack holds a dialog.
    /// Events: onFirstPush when a dialog is pushed onto an empty stack, onPush when onto another
    /// dialog; onFirstPop when the last dialog (the first pushed) is popped, onPop otherwise.
    /// So each push or pop raises exactly one of them.
    /// </summary>
    public class DialogStack : Singleton<DialogStack> {
        const int DepthStep = 10;

        public event Action onPush;
        public event Action onFirstPush;
        public event Action onPop;
        public event Action onFirstPop;

        private List<Dialog> _stack = new List<Dialog>();
        private IVisible _view = null;
        private int _depth = 0;

        private DialogStack() {
        }

        public void SetView(IVisible view) {
            _view = view;
        }

        /// <summary>
        /// Base panel depth of the dialogs pushed from now on (1000 puts them above the others).
        /// </summary>
        public void SetDepth(int depth) {
            _depth = depth;
        }

        /// <summary>
        /// Pushes the content prefab of that name (a DialogContentType or another prefab name).
        /// </summary>
        public Dialog Push(string name) {
            return PushDialog(DialogFactory.Create(name));
        }

        /// <summary>
        /// Pushes a content made by the caller.
        /// </summary>
        public Dialog Push(DialogContent content) {
            return PushDialog(DialogFactory.Create(content));
        }

        /// <summary>
        /// Title, message and an OK button; OK closes it, then calls onOk.
        /// </summary>
        public Dialog PushCommonPopup(string title, string message, Action onOk = null) {
            Dialog dialog = CreateCommon(title, message, ConfirmStyle.POPUP);
            dialog.OnConfirmPop().OnConfirmEvent(onOk);
            return PushDialog(dialog);
        }

        /// <summary>
        /// Title, message, OK and cancel; either closes it, then calls its action.
        /// </summary>
        public Dialog PushCommonDialog(string title, string message, Action onOk, Action onCancel = null) {
            Dialog dialog = CreateCommon(title, message, ConfirmStyle.DIALOG);
            dialog.OnConfirmPop().OnConfirmEvent(onOk).OnCancelPop().OnCancelEvent(onCancel);
            return PushDialog(dialog);
        }

        /// <summary>
        /// Title, message and an OK button that only calls onOk: the popup stays until onOk pops
        /// it (the error popups pop everything on their way to the title).
        /// </summary>
        public Dialog PushEmptyPopup(string title, string message, Action onOk) {
            Dialog dialog = CreateCommon(title, message, ConfirmStyle.POPUP);
            dialog.OnConfirmEvent(onOk);
            return PushDialog(dialog);
        }

        /// <summary>
        /// Closes the top dialog (nothing when the stack is empty).
        /// </summary>
        public void Pop() {
            Purge();
            if (0 == _stack.Count) {
                return;
            }
            Dialog dialog = _stack[_stack.Count - 1];
            _stack.RemoveAt(_stack.Count - 1);

            if (0 == _stack.Count) {
                if (ViewAlive()) {
                    _view.Hide();
                }
                if (null != onFirstPop) {
                    onFirstPop();
                }
            } else if (null != onPop) {
                onPop();
            }

            if (null != dialog) {
                dialog.onAfterDismiss += (sender, e) => dialog.Remove();
                dialog.Dismiss();
            }
        }

        public void Pop(int count) {
            for (int i = 0; i < count && 0 < _stack.Count; i++) {
                Pop();
            }
        }

        /// <summary>
        /// The top dialog, or null.
        /// </summary>
        public Dialog Peek() {
            Purge();
            return 0 < _stack.Count ? _stack[_stack.Count - 1] : null;
        }

        /// <summary>
        /// Confirms the top dialog, as its OK button does.
        /// </summary>
        public void Confirm() {
            Dialog dialog = Peek();
            if (null != dialog) {
                dialog.Confirm(null);
            }
        }

        private void Purge() {
            // Dialogs destroyed with their scene are no longer on screen.
            _stack.RemoveAll(d => null == d);
        }

        private bool ViewAlive() {
            // A view that is a destroyed component counts as none.
            UnityEngine.Object o = _view as UnityEngine.Object;
            return null != _view && (null == (object)o || null != o);
        }

        private Dialog CreateCommon(string title, string message, ConfirmStyle style) {
            Dialog dialog = DialogFactory.Create();
            dialog.SetTitle(title);
            dialog.SetMessage(message);
            dialog.SetButton(style);
            return dialog;
        }

        private Dialog PushDialog(Dialog dialog) {
            Purge();
            bool first = 0 == _stack.Count;
            _stack.Add(dialog);

            if (null != dialog.GetComponent<UIPanel>()) {
                dialog.depth = _depth + _stack.Count * DepthStep;
                if (null != dialog.contentPanel) {
                    dialog.contentPanel.depth = dialog.depth + 1;
                }
            }

            if (first) {
                if (ViewAlive()) {
                    _view.Show();
                }
                if (null != onFirstPush) {
                    onFirstPush();
                }
            } else if (null != onPush) {
                onPush();
            }

            if (null != dialog.content) {
                dialog.content.Init();
            }
            dialog.Show();
            return dialog;
        }
    }
}
