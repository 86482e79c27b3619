using UnityEngine;

namespace Engine.Platform.Unity.NGUI.Dialog {
    /// <summary>
    /// Builds dialogs under the dialog view: the common frame is the prefab
    /// Resources "Prefabs/Dialog/Dialog" (a Dialog at its root); a content is the prefab
    /// "Prefabs/Dialog/" + its name (a DialogContent at its root), put into the frame's content
    /// panel.
    /// </summary>
    public static class DialogFactory {
        public const string PrefabPath = "Prefabs/Dialog/";
        public const string FrameName = "Dialog";

        private static IVisible _view = null;

        public static void SetView(IVisible view) {
            _view = view;
        }

        /// <summary>
        /// An empty frame.
        /// </summary>
        public static Dialog Create() {
            GameObject go = Instantiate(PrefabPath + FrameName);
            UnityEngine.Object alive = _view as UnityEngine.Object;
            if (null != _view && (null == (object)alive || null != alive)) {
                Place(go.transform, _view.transform);
                SetLayer(go.transform, _view.transform.gameObject.layer);
            }
            return go.GetComponent<Dialog>();
        }

        /// <summary>
        /// A frame holding the content prefab of that name.
        /// </summary>
        public static Dialog Create(string name) {
            GameObject go = Instantiate(PrefabPath + name);
            return Create(go.GetComponentInChildren<DialogContent>());
        }

        /// <summary>
        /// A frame holding the content; the content gets the frame's title and buttons set from
        /// its own, then its Init runs.
        /// </summary>
        public static Dialog Create(DialogContent content) {
            Dialog dialog = Create();
            Transform parent = null != dialog.contentPanel ? dialog.contentPanel.transform : dialog.transform;
            Place(content.transform, parent, content.transform.localPosition);
            SetLayer(content.transform, dialog.gameObject.layer);

            dialog.content = content;
            content.dialog = dialog;
            if (!string.IsNullOrEmpty(content.title)) {
                dialog.SetTitle(content.title);
            }
            dialog.SetButton(content.confirmStyle);
            return dialog;
        }

        private static GameObject Instantiate(string path) {
            Object prefab = Resources.Load(path);
            if (null == prefab) {
                Debug.LogError("DialogFactory :: no prefab " + path);
                return new GameObject(path);
            }
            return (GameObject)Object.Instantiate(prefab);
        }

        private static void Place(Transform t, Transform parent) {
            Place(t, parent, Vector3.zero);
        }

        private static void Place(Transform t, Transform parent, Vector3 localPosition) {
            t.parent = parent;
            t.localPosition = localPosition;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
        }

        private static void SetLayer(Transform t, int layer) {
            t.gameObject.layer = layer;
            foreach (Transform child in t) {
                SetLayer(child, layer);
            }
        }
    }
}
