/*
 * Test screen for purchase tracking. The purchase button sends one purchase event in JPY, with an
 * item of revenue 300, through MATBinding, and both the built data and the tracker results are
 * appended to on-screen text.
 */
using UnityEngine;

using MATSDK;
using UnityEngine.UI;

public class TestTune : MonoBehaviour
{
	public Text debugText;

	// TuneMAT関連
	[SerializeField]
	private TestMATDelegate tuneDelegate;

	void Start(){
		// Routes tracker success and failure text into the debug display.
		tuneDelegate.onPrintCallback = PrintDebugString;
	}

	void Update () {
	}

	public void OnPressedPurchaseButton () {
		SendPurchaseDataToTune();
	}
	
	public void PrintDebugString(string message)  {
		debugText.text += ("\n" + message);
	}

	public void ClearDebugTest() {
		debugText.text =  string.Empty;
	}

	void SendPurchaseDataToTune () {
		// Each send starts from a cleared display.
		ClearDebugTest();
		
		MATItem item = new MATItem("testItem");
	    item.revenue = 300.0f;
	    item.attribute1 = "jp.velrovia.testItem";
		
		Debug.Log("event item = " + item);
		PrintDebugString("event item = " + item);
		
		var items = new MATItem[] {item};
		
	    MATEvent successedPurchaseEvent = new MATEvent("purchase");
	    successedPurchaseEvent.currencyCode = "JPY";
	    successedPurchaseEvent.eventItems = items;
	    successedPurchaseEvent.date1 = System.DateTime.UtcNow;
		
		MATBinding.MeasureEvent(successedPurchaseEvent);

		
		Debug.Log("successedPurchaseEvent = " + successedPurchaseEvent);
		PrintDebugString("successedPurchaseEvent = " + successedPurchaseEvent);
	}
}
