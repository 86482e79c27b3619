using System;

namespace Engine.Platform.Unity.NGUI.Dialog {
    /// <summary>
    /// Shows a web page (UniWebView) while the dialog is open; a message the page sends
    /// ("uniwebview://...") is passed on through onRevieveMessage.
    /// </summary>
    public class WebViewDialogContent : DialogContent {
        private UniWebView _webView = null;

        public event Action<UniWebView, UniWebViewMessage> onRevieveMessage;

        /// <summary>
        /// Loads and shows the page at url.
        /// </summary>
        public void Init(string url) {
            if (null == _webView) {
                _webView = gameObject.AddComponent<UniWebView>();
                _webView.OnReceivedMessage += (view, message) => {
                    if (null != onRevieveMessage) {
                        onRevieveMessage(view, message);
                    }
                };
            }
            _webView.Load(url);
            _webView.Show();
        }

        public override void OnBeforeDismiss() {
            if (null != _webView) {
                _webView.Hide();
            }
        }
    }
}
