using UnityEngine;

/// <summary>
/// MAT tracker delegate that keeps the base handling and also forwards success data or failure
/// messages to an optional print callback.
/// </summary>
public class TestMATDelegate : MATSDK.MATDelegate
{
    public System.Action<string> onPrintCallback = null;

    public override void trackerDidSucceed (string data) {
        base.trackerDidSucceed (data);
        if (onPrintCallback != null) { onPrintCallback(data); }
    }
    
    public override void trackerDidFail (string error) {
        base.trackerDidFail (error);
        if (onPrintCallback != null) { onPrintCallback(error); }
    }
}
