/*
 * Exposes the UIRoot's manual design size as width and height, and copies it to the attached
 * widget every frame, including in the editor. outerWidth and outerHeight widen or heighten the
 * design size to match the device's aspect ratio. SetPortrait and SetLandscape switch between
 * 640x1136 and 1136x640 and set the screen orientation.
 */
using UnityEngine;
using Engine.Platform.Unity.NGUI;

namespace Engine.Platform.Unity.NGUI {
	[RequireComponent(typeof(UIWidget))]
	[ExecuteInEditMode]
	public class UIResolution : SingletonBehaviour<UIResolution> {

		[SerializeField]
		UIRoot _root = null;
		[ SerializeField ]
		UIWidget _widget = null;

		void Update() {
			this._widget.width = this.width;
			this._widget.height = this.height;
		}

		#region property

		/// 横幅
		public int width {
			get { return this._root.manualWidth; }
			set { this._root.manualWidth = value; }
		}
		/// 高さ
		public int height {
			get { return this._root.manualHeight; }
			set { this._root.manualHeight = value; }
		}

		/// 外横幅
		public int outerWidth {

			
			get {
				float deviceRatio = (float)Screen.width / Screen.height;
				float designRatio = (float)width/height;

				// When the device is wider than the design, width * deviceRatio / designRatio
				// simplifies to height * screen aspect. For 640x1136 on a 1440x1920 screen, that
				// is 1136 * 0.75 = 852.
				if (designRatio < deviceRatio) {
					return (int)(width * deviceRatio / designRatio);
				}
				else {
					return (width);
				}
			}
		}

		public int outerHeight {
			
			get {
				float deviceRatio = (float)Screen.height / Screen.width;
				float designRatio = (float)height / width;

				// Mirror of outerWidth: a relatively taller screen gives width * Screen.height /
				// Screen.width, and otherwise the design height.
				if (designRatio < deviceRatio) {
					return (int)(height * deviceRatio / designRatio);
                }
                else {
					return (height);
                }
            }
        }
		#endregion

		/// 縦画面
		public void SetPortrait() {
			this._root.manualWidth = 640;
			this._root.manualHeight = 1136;
			Screen.orientation = ScreenOrientation.Portrait;
		}
		/// 横画面
		public void SetLandscape() {
			this._root.manualWidth = 1136;
			this._root.manualHeight = 640;
			Screen.orientation = ScreenOrientation.Landscape;
		}
	}
}
