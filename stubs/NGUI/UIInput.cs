// Stand-in for NGUI's UIInput (NGUI is not available here): a text field holding its value; the
// label on the same object (or below it) shows the value, or defaultText while the value is empty.
// As in NGUI, the default text is what the label showed before any value was typed.
using System;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	[SerializeField] protected string mValue = string.Empty;
	[NonSerialized] string mDefaultText;

	public string defaultText
	{
		get
		{
			CaptureDefault();
			return mDefaultText;
		}
		set
		{
			mDefaultText = value ?? string.Empty;
			if (string.IsNullOrEmpty(mValue)) ShowOnLabel();
		}
	}

	public string value
	{
		get { return mValue; }
		set
		{
			string v = value ?? string.Empty;
			if (mValue == v) return;
			CaptureDefault();
			mValue = v;
			ShowOnLabel();
		}
	}

	UILabel FindLabel()
	{
		UILabel label = NGUIShared.Own<UILabel>(gameObject);
		if (label == null) label = GetComponentInChildren<UILabel>();
		return label;
	}

	void CaptureDefault()
	{
		if (mDefaultText != null) return;
		UILabel label = string.IsNullOrEmpty(mValue) ? FindLabel() : null;
		mDefaultText = (label != null) ? label.text : string.Empty;
	}

	void ShowOnLabel()
	{
		UILabel label = FindLabel();
		if (label != null) label.text = string.IsNullOrEmpty(mValue) ? defaultText : mValue;
	}
}
