using UnityEngine;
using MATSDK;

/// <summary>
/// Measures an app session with the install-tracking SDK at startup and again each time the app
/// returns to the foreground.
/// </summary>
public class MobileAppTracker : MonoBehaviour
{

    private const string MAT_ADVERTISER_ID = "YOUR_ADVERTISER_ID";
    private const string MAT_CONVERSION_KEY = "YOUR_CONVERSION_KEY";

    public bool debugMode = true; // controls whether or not to show log statements

    void Awake()
    {
        // initialize the SDK - use your Advertiser ID and Conversion Key found in the MAT console
        MATBinding.Init(MAT_ADVERTISER_ID, MAT_CONVERSION_KEY);
        MATBinding.AutomateIapEventMeasurement (true);
        MATBinding.SetDebugMode (this.debugMode);
        MATBinding.SetDelegate (this.debugMode); // print out delegate responses from MAT
		// Counts the launch itself, since OnApplicationPause is not called on a cold start.
		MATBinding.MeasureSession (); 
    }

    void Start()
    {
    }

    // this methods monitors when the app is put into the background on Android and iOS devices
    void OnApplicationPause(bool pauseStatus)
    {
        // Only a resume (false) is measured; going to the background is ignored.
        if (pauseStatus == false)
        {
            MATBinding.MeasureSession ();
        }
    }
}
