/*
 * Resizes this object's UIWidget so that all its child widgets fit inside it, plus padding on each
 * side.
 */
namespace Engine.Platform.Unity.NGUI {
	using UnityEngine;

	/// <summary>
	/// 同じ GameObject の UIWidget の大きさを、アクティブな子ウィジェットがすべて収まる大きさに合わせる。
	/// </summary>
	public class InclusionWidgetSize : MonoBehaviour {
		/// <summary>
		/// 子の外側に足す余白（片側）
		/// </summary>
		public Vector2 padding = Vector2.zero;

		/// <summary>
		/// 子ウィジェットの四隅をこの Transform のローカル座標で囲み、その幅と高さをウィジェットに設定する。
		/// 子がなければ何もしない。位置は動かさない。
		/// </summary>
		public void Fix() {
			UIWidget widget = GetComponent<UIWidget>();
			if (null == widget) {
				return;
			}

			bool found = false;
			Vector3 min = Vector3.zero;
			Vector3 max = Vector3.zero;
			// This result includes this object's own widget, which is why it is skipped.
			foreach (UIWidget child in GetComponentsInChildren<UIWidget>()) {
				if (child == widget) {
					continue;
				}
				foreach (Vector3 corner in child.localCorners) {
					// Corners go from child-local space to world space and then to this
					// transform's local space, so rotated or scaled children are measured
					// correctly.
					Vector3 point = transform.InverseTransformPoint(child.transform.TransformPoint(corner));
					if (found) {
						min = Vector3.Min(min, point);
						max = Vector3.Max(max, point);
					} else {
						min = point;
						max = point;
						found = true;
					}
				}
			}
			if (!found) {
				return;
			}

			// For corners spanning x from -50 to 70 with padding.x 10, the width is ceil(120 + 20)
			// = 140.
			widget.width = Mathf.CeilToInt(max.x - min.x + padding.x * 2.0f);
			widget.height = Mathf.CeilToInt(max.y - min.y + padding.y * 2.0f);
		}
	}
}
