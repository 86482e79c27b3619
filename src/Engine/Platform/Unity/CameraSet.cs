/*
 * Keeps a process-wide map from layer name to camera. The map is filled either by scanning the
 * scene or by single attach and detach calls, and it answers lookups by layer name or layer
 * number. Two coordinate helpers use the camera of an object's layer. One turns the mouse position
 * into the object's local space; the other carries a position seen through one layer's camera onto
 * another layer's camera. A lookup returns null for a layer with no camera, so the helpers depend
 * on Rebind or Attach having run first.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Engine.Platform.Unity {

    public class CameraSet : Engine.Common.Singleton<CameraSet> {

        /// <summary>
        /// Keyed by the name LayerMask.LayerToName gives, so the map holds at most one camera per
        /// layer.
        /// </summary>
        private Dictionary<string, Camera> _dict;

        private CameraSet() {
            _dict = new Dictionary<string, Camera>();
        }

        // シーン内のすべてのカメラを関連付ける.
        public static void Rebind() {

            // The map is cleared first so that cameras destroyed since the last scan don't stay in
            // it.
            Common.Singleton<CameraSet>.instance._dict.Clear();

            foreach (var c in Object.FindObjectsOfType<Camera>()) {
                // If two cameras in the scene share a layer, the later one replaces the earlier one.
                Common.Singleton<CameraSet>.instance._dict[LayerMask.LayerToName(c.gameObject.layer)] = c;
            }
        }

        // カメラの関連つけを行う.
        public static void Attach(Camera cam) {
            // As in Rebind, a second camera on an existing layer overwrites the entry.
            string layer = LayerMask.LayerToName(cam.gameObject.layer);
            if (Common.Singleton<CameraSet>.instance._dict.ContainsKey(layer)) {
                Common.Singleton<CameraSet>.instance._dict[layer] = cam;
            } else {
                Common.Singleton<CameraSet>.instance._dict.Add(layer, cam);
            }
        }

        // カメラの関連つけを解除する.
        public static void Detouch(Camera cam) {
            // Removes the entry for this layer only if it still holds the camera passed in.
            string layer = LayerMask.LayerToName(cam.gameObject.layer);
            Camera stored;
            // The reference check stops a camera that a later Attach replaced on the same layer
            // from removing its replacement.
            if (Common.Singleton<CameraSet>.instance._dict.TryGetValue(layer, out stored) && ReferenceEquals(stored, cam)) {
                Common.Singleton<CameraSet>.instance._dict.Remove(layer);
            }
        }

        public static List<Camera> List() {
            // Returns a new list, so callers can change it without touching the map.
            return new List<Camera>( Common.Singleton<CameraSet>.instance._dict.Values );
        }

        private Camera this[string layer] {
            get {
                if (_dict.ContainsKey(layer)) {
                    return _dict[layer];
                }
                return null;
            }
        }

        private Camera this[int layer_num] {
            get {
                // The layer number is turned into its name first, matching how entries were keyed
                // in Rebind and Attach.
                string layer = LayerMask.LayerToName(layer_num);
                if (_dict.ContainsKey(layer)) {
                    return _dict[layer];
                }
                return null;
            }
        }

        public static Camera Fetch(string layer) {
            return Common.Singleton<CameraSet>.instance[layer];
        }

        public static Camera Fetch(int layer_num) {
            return Common.Singleton<CameraSet>.instance[layer_num];
        }


        // タップしたオブジェクトの中での座標.
        public static Vector2 TappedLocalPoint(GameObject tapped_object) {
            // The tapped object's own layer picks the camera, and Input.mousePosition is taken as
            // the tap point.
            Camera camera = Fetch(tapped_object.layer);
            Vector3 tapPos =  camera.ScreenToWorldPoint(Input.mousePosition);
            // The world point is converted into the object's local space; the z component is
            // dropped when the Vector3 is returned as a Vector2.
            Vector3 _LocalPos = tapped_object.transform.InverseTransformPoint( tapPos );
            
            return _LocalPos;
        }

        // 位置を移す(UI用)
        public static Vector3 TranslatePosition(Transform src_transform, int dst_layer) {
            var src_camera = Fetch(src_transform.gameObject.layer);
            var dst_camera = Fetch(dst_layer);

            // If either layer has no registered camera, the result is zero instead of a converted
            // position.
            if (null == src_camera || null == dst_camera) {
                return Vector3.zero;
            }

            // The source camera gives the screen pixel and its depth, and the destination camera
            // maps that pixel back to a world point at the same distance in front of it. An object
            // placed there on dst_layer therefore appears at the same screen spot as
            // src_transform.
            return dst_camera.ScreenToWorldPoint(src_camera.WorldToScreenPoint(src_transform.position));
        }
    }
}
