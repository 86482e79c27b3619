// Stand-in for the UniWebView plugin (an in-game web view, global namespace): there is no web view
// here: Load, Show and Hide log the page that would be shown. The
// UniWebViewOrientation enum is declared by the game itself (src/UniWebViewOrientation.cs).
//
// A page talks to the game by navigating to "uniwebview://path?key=value"; here the player or a
// test delivers such a link with ReceiveMessageFromPage(rawMessage), which raises OnReceivedMessage.
using System;
using System.Collections.Generic;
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

	/// <summary>A link the page followed to talk to the game (e.g. "uniwebview://open?id=1"):
	/// raises OnReceivedMessage with the parsed message.</summary>
	public void ReceiveMessageFromPage(string rawMessage)
	{
		var message = new UniWebViewMessage(rawMessage);
		Debug.Log("[UniWebView stand-in] message from page: " + rawMessage);
		ReceivedMessageDelegate h = OnReceivedMessage;
		if (h != null) h(this, message);
	}
}

/// <summary>A message sent by a page: "scheme://path?key=value&amp;key2=value2", split into its parts.</summary>
public struct UniWebViewMessage
{
	public readonly string rawMessage;
	public readonly string scheme;
	public readonly string path;
	public readonly Dictionary<string, string> args;

	public UniWebViewMessage(string rawMessage)
	{
		this.rawMessage = rawMessage;
		args = new Dictionary<string, string>();
		string rest = rawMessage ?? string.Empty;
		int sep = rest.IndexOf("://", StringComparison.Ordinal);
		if (sep >= 0)
		{
			scheme = rest.Substring(0, sep);
			rest = rest.Substring(sep + 3);
		}
		else
		{
			scheme = string.Empty;
		}
		int q = rest.IndexOf('?');
		string query = q >= 0 ? rest.Substring(q + 1) : string.Empty;
		path = Uri.UnescapeDataString(q >= 0 ? rest.Substring(0, q) : rest);
		foreach (string pair in query.Split('&'))
		{
			if (pair.Length == 0) continue;
			int eq = pair.IndexOf('=');
			string key = Uri.UnescapeDataString(eq >= 0 ? pair.Substring(0, eq) : pair);
			string value = eq >= 0 ? Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' ')) : string.Empty;
			args[key] = value;
		}
	}
}
