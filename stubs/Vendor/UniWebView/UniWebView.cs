// Stand-in for the UniWebView plugin (an in-game web view, global namespace): there is no web view
// here: Load, Show and Hide log the page that would be shown. The
// UniWebViewOrientation enum is declared by the game itself (src/UniWebViewOrientation.cs).
using UnityEngine;

public class UniWebView : MonoBehaviour
{
	public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);

	public event ReceivedMessageDelegate OnReceivedMessage;

	/// <summary>The page to load.</summary>
	public string url;

	public void Load(string aUrl)
	{
		url = aUrl;
		Debug.Log("[UniWebView stand-in] Load " + aUrl);
	}

	public void Show()
	{
		Debug.Log("[UniWebView stand-in] Show page " + url);
	}

	public void Hide()
	{
		Debug.Log("[UniWebView stand-in] Hide page " + url);
	}
}

/// <summary>A message sent by a page ("uniwebview://path?key=value"): its path.</summary>
public struct UniWebViewMessage
{
	public readonly string path;
}
