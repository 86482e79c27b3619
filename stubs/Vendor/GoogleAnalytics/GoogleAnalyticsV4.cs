// Stand-in for the Google Analytics V4 Unity plugin (GoogleAnalyticsV4): nothing is sent; each hit
// is written to the log with the bundle version set by the game.
using UnityEngine;

public class GoogleAnalyticsV4
{
	private static GoogleAnalyticsV4 _instance;

	public string bundleVersion;

	public static GoogleAnalyticsV4 getInstance()
	{
		if (_instance == null)
			_instance = new GoogleAnalyticsV4();
		return _instance;
	}

	public void LogScreen(string title)
	{
		Debug.Log("[GoogleAnalytics stand-in] LogScreen " + title + " (version " + bundleVersion + ")");
	}

	public void SetUserIDOverride(string userId)
	{
		Debug.Log("[GoogleAnalytics stand-in] SetUserIDOverride " + userId);
	}
}
