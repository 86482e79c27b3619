// Stand-in for UnityEngine's Screen and SystemInfo (Unity is not available here): a 640x1136 phone
// held upright, which turns to 1136x640 when the game asks for a landscape orientation, and the
// Android 6.0.1 device the game is built for.
namespace UnityEngine
{
	public static class Screen
	{
		const int shortSide = 640;
		const int longSide = 1136;

		static ScreenOrientation _orientation = ScreenOrientation.Portrait;
		static int _sleepTimeout = SleepTimeout.SystemSetting;

		static bool landscape
		{
			get { return _orientation == ScreenOrientation.LandscapeLeft || _orientation == ScreenOrientation.LandscapeRight; }
		}

		public static int width { get { return landscape ? longSide : shortSide; } }
		public static int height { get { return landscape ? shortSide : longSide; } }

		public static ScreenOrientation orientation
		{
			get { return _orientation; }
			set { _orientation = value; }
		}

		public static int sleepTimeout
		{
			get { return _sleepTimeout; }
			set { _sleepTimeout = value; }
		}
	}

	public static class SystemInfo
	{
		/// <summary>As an Android 6.0.1 device reports it; the game reads the major version from it.</summary>
		public static string operatingSystem
		{
			get { return "Android OS 6.0.1 / API-23 (MMB29M/3275383)"; }
		}
	}
}
