using UnityEngine;

namespace Engine.Platform.Unity.NGUI.Dialog {
    /// <summary>
    /// Body of a dialog: the root of a "Prefabs/Dialog/" prefab, shown inside the common Dialog
    /// frame (DialogFactory). It tells the frame its title and button style; Init runs once it
    /// is in the frame, before the frame is shown.
    /// </summary>
    public class DialogContent : MonoBehaviour {

        [SerializeField] protected UILabel _mainLabel = null;
        [SerializeField] private string _title = null;
        [SerializeField] private ConfirmStyle _confirmStyle = ConfirmStyle.DIALOG;

        private Dialog _dialog = null;
        private string _messageFormat = null;

        /// <summary>
        /// The frame this content is in.
        /// </summary>
        public Dialog dialog {
            get {
                return null != _dialog ? _dialog : GetComponentInParent<Dialog>();
            }
            internal set {
                _dialog = value;
            }
        }

        /// <summary>
        /// Shown as the frame's title.
        /// </summary>
        public string title {
            get {
                return _title;
            }
            set {
                _title = value;
                if (null != _dialog) {
                    _dialog.SetTitle(value);
                }
            }
        }

        /// <summary>
        /// Buttons of the frame (DIALOG keeps them as the frame has them).
        /// </summary>
        public ConfirmStyle confirmStyle {
            get {
                return _confirmStyle;
            }
            set {
                _confirmStyle = value;
                if (null != _dialog) {
                    _dialog.SetButton(value);
                }
            }
        }

        public virtual void Init() {
        }

        /// <summary>
        /// Fills the {0}, {1}, ... of the main label's text (as the prefab has it) with args.
        /// </summary>
        public void ReplaceMessage(params string[] args) {
            if (null == _mainLabel) {
                return;
            }
            if (null == _messageFormat) {
                _messageFormat = _mainLabel.text ?? string.Empty;
            }
            _mainLabel.text = string.Format(_messageFormat, args);
        }

        public virtual void OnAfterShow() {
        }

        public virtual void OnBeforeDismiss() {
        }
    }
}
