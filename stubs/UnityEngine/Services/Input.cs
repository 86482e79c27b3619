// Stand-in for UnityEngine's Input (Unity is not available here): there is no keyboard, so no key
// is ever held; the pointer is where UnityEngine.StandIn.Device puts it. The player's commands
// reach the game through messages instead.
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class Input
	{
		static bool _multiTouchEnabled = true;

		public static Vector3 mousePosition { get { return Device.mousePosition; } }

		public static bool multiTouchEnabled
		{
			get { return _multiTouchEnabled; }
			set { _multiTouchEnabled = value; }
		}

		public static bool GetKey(KeyCode key) { return false; }
		public static bool GetKeyDown(KeyCode key) { return false; }
	}
}
