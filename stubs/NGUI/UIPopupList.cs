// Stand-in for NGUI's UIPopupList and Localization (NGUI is not available here). A popup list keeps
// its items and the chosen value; choosing a different value runs onChange with
// UIPopupList.current set. Localization keeps the chosen language (saved in PlayerPrefs as NGUI
// does) and lists the languages of a "Localization" text asset in Resources when there is one.
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
	/// <summary>The list whose onChange list is running.</summary>
	public static UIPopupList current;

	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] string mSelectedItem;

	public string value
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem == value) return;
			mSelectedItem = value;
			if (value == null) return;
			UIPopupList before = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = before; }
		}
	}
}

public static class Localization
{
	static string mLanguage;
	static bool mLoaded;
	static string[] mLanguages;

	/// <summary>Languages named in the header row of Resources/Localization (KEY,English,...); null without it.</summary>
	public static string[] knownLanguages
	{
		get
		{
			Load();
			return mLanguages;
		}
	}

	public static string language
	{
		get
		{
			if (string.IsNullOrEmpty(mLanguage))
			{
				mLanguage = PlayerPrefs.GetString("Language", "English");
			}
			return mLanguage;
		}
		set
		{
			if (mLanguage == value) return;
			mLanguage = value;
			PlayerPrefs.SetString("Language", value ?? string.Empty);
		}
	}

	static void Load()
	{
		if (mLoaded) return;
		mLoaded = true;
		TextAsset asset = Resources.Load<TextAsset>("Localization");
		if (asset == null || string.IsNullOrEmpty(asset.text)) return;
		string header = asset.text.Split('\n')[0].TrimEnd('\r');
		string[] cells = header.Split(',');
		if (cells.Length < 2) return;
		mLanguages = new string[cells.Length - 1];
		for (int i = 1; i < cells.Length; ++i) mLanguages[i - 1] = cells[i].Trim();
	}
}
