// Part of the Unity stand-in (Unity is not available here): the device state that Application and
// Input report. Tests and the player may change it; the game only reads it through Unity's API.
namespace UnityEngine.StandIn
{
	public static class Device
	{
		/// <summary>What Application.internetReachability answers.</summary>
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

		/// <summary>What Input.mousePosition answers (the last touch, in screen pixels).</summary>
		public static Vector3 mousePosition = Vector3.zero;
	}
}
