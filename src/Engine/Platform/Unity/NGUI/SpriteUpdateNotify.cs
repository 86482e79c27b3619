/*
 * Every frame, including in the editor, optionally sets the attached widget's size and then marks
 * the widget as changed so it redraws. With sizeOverride on, size (100, 50) and sizeScaling (1.5,
 * 1.5) give 150 by 75. Fractions are truncated.
 */
using UnityEngine;
using Game;

namespace Engine.Platform.Unity.NGUI {
	[ExecuteInEditMode]
	public class SpriteUpdateNotify : MonoBehaviour {
		UIWidget widget;

		public bool sizeOverride;
		public Vector2 size;
		public Vector2 sizeScaling = new Vector2(1.0f, 1.0f);
		void Awake() {

			widget = GetComponent<UIWidget>();
		}

		void Update() {
			if (null != widget) {
				if (sizeOverride) {
					widget.width = (int)(size.x * sizeScaling.x);
					widget.height = (int)(size.y * sizeScaling.y);
				}
				widget.MarkAsChanged();
			}
		}
	}
}
