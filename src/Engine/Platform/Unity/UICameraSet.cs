/*
 * Controls the UICamera components on named cameras. Disable requests for the "UI" camera are
 * counted in a static counter, so the camera turns back on only after each disable has been
 * matched by an enable; ForceEnable clears the count. The "DialogUI" camera and multi-touch are
 * set directly, with no counting.
 */
using UnityEngine;
using System.Collections.Generic;
using Engine.Common;

namespace Engine.Platform.Unity {
	public class UICameraSet : Singleton<UICameraSet> {
		UICameraSet() { }

		static int _uiStack = 0;

		public static void EnableMultiTouch(bool enable) {
			var list = CameraSet.List();
			foreach (var cam in list) {
				var ui = cam.GetComponent<UICamera>();
				if (null != ui) {
					ui.allowMultiTouch = enable;
				}
			}
		}

		public static void EnableUI(bool enable) {
			
			if (enable == false) {
				// Two EnableUI(false) calls followed by one EnableUI(true) leave the count at 1,
				// so the camera stays disabled.
				UICameraSet._uiStack ++;
			}
			else {
				if (0 < UICameraSet._uiStack) {
					UICameraSet._uiStack --;
				}
			}
			var itr = CameraSet.Fetch("UI").GetComponent<UICamera>();
			if (null != itr) {
				itr.enabled = (0 == UICameraSet._uiStack) ? true : false;
			}
		}

		public static void EnableDialogUI(bool enable) {
			var ui = CameraSet.Fetch("DialogUI").GetComponent<UICamera>();
			if (ui != null) {
				ui.enabled = enable;
			}
		}

		public static void ForceEnable() {
			UICameraSet._uiStack = 0;
			var itr = CameraSet.Fetch("UI").GetComponent<UICamera>();
			if (null != itr) {
				itr.enabled = true;
			}
		}
	}
}
