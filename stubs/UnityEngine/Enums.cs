// Stand-in for UnityEngine's plain enums and constant classes (Unity is not available here): the
// members the game and the other stand-ins name, with Unity's numeric values.
namespace UnityEngine
{
	// Keyboard keys (values follow Unity's, which follow ASCII for printable keys).
	public enum KeyCode
	{
		Space = 32,
		Alpha0 = 48,
		Alpha1 = 49,
		Alpha2 = 50,
		Alpha3 = 51,
		Alpha4 = 52,
		Alpha5 = 53,
		Alpha6 = 54,
		A = 97,
		B = 98,
		C = 99,
		D = 100,
		E = 101,
		I = 105,
		L = 108,
		M = 109,
		Q = 113,
		R = 114,
		S = 115,
		T = 116,
		RightArrow = 275,
		LeftArrow = 276,
		LeftShift = 304,
	}

	public enum ScreenOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
		AutoRotation = 5,
		Landscape = 3,
	}

	// Values for Screen.sleepTimeout.
	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2,
	}

	public enum TextAnchor
	{
		UpperLeft = 0,
		UpperCenter = 1,
		UpperRight = 2,
		MiddleLeft = 3,
		MiddleCenter = 4,
		MiddleRight = 5,
		LowerLeft = 6,
		LowerCenter = 7,
		LowerRight = 8,
	}

	public enum RenderTextureFormat
	{
		ARGB32 = 0,
	}

	public enum RenderTextureReadWrite
	{
		Default = 0,
	}
}
