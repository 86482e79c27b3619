// Stand-in for NGUI's TypewriterEffect, with this game's own addition `externalTrigger` (NGUI is not
// available here). When enabled or reset it takes the text of the UILabel on its object and shows
// it again one character at a time, charsPerSecond characters a second (real time); markup in
// [brackets] appears whole. The game's inline markers - "$" followed by c, m, mo, mm, mc, e, eo, em
// or ec - are not shown: each one raises externalTrigger with its code when the typing reaches it.
// At the end (or on Finish) the whole text shows, markers not reached yet are raised in order, and
// onFinished runs.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class TypewriterEffect : MonoBehaviour
{
	public int charsPerSecond = 20;
	/// <summary>Fade-in time of each character (kept; nothing is drawn here).</summary>
	public float fadeInTime = 0f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	/// <summary>Raised with a marker's code ("c", "m", "mc", ...) when the typing reaches it.</summary>
	public event Action<string> externalTrigger;

	// Longer codes first, so "$mc" is read as "mc" and not as "m" followed by a shown "c".
	static readonly string[] MarkerCodes = { "mo", "mm", "mc", "eo", "em", "ec", "m", "e", "c" };

	struct Marker
	{
		public int at;
		public string code;
	}

	[NonSerialized] UILabel mLabel;
	[NonSerialized] string mShown = string.Empty;
	[NonSerialized] List<Marker> mMarkers = new List<Marker>();
	[NonSerialized] int mNextMarker;
	[NonSerialized] int mOffset;
	[NonSerialized] float mNextChar;
	[NonSerialized] bool mReset = true;
	[NonSerialized] bool mActive;

	/// <summary>True from enabling or reset until the text is complete.</summary>
	public bool isActive { get { return mActive; } }

	void OnEnable()
	{
		mReset = true;
		mActive = true;
	}

	/// <summary>Starts the typing over with the label's current text. A typing still running is
	/// finished first (its remaining markers and onFinished), but the label keeps its new text.</summary>
	public void ResetToBeginning()
	{
		Complete(false);
		mReset = true;
		mActive = true;
		Update();
	}

	/// <summary>Shows the whole text at once and finishes.</summary>
	public void Finish()
	{
		Complete(true);
	}

	void Update()
	{
		if (mReset) Prepare();
		if (!mActive) return;

		float now = Time.realtimeSinceStartup;
		RaiseMarkers(mOffset);
		int before = mOffset;
		while (mActive && mOffset < mShown.Length && mNextChar <= now)
		{
			int tag;
			while ((tag = NGUIText.MarkupLength(mShown, mOffset)) > 0) mOffset += tag;
			if (mOffset < mShown.Length) ++mOffset;
			while ((tag = NGUIText.MarkupLength(mShown, mOffset)) > 0) mOffset += tag;
			mNextChar += 1f / Mathf.Max(1, charsPerSecond);
			RaiseMarkers(mOffset);
		}
		if (!mActive) return; // a marker handler finished or reset the typing
		if (mOffset != before && mLabel != null) mLabel.text = mShown.Substring(0, mOffset);
		if (mOffset >= mShown.Length) Complete(true);
	}

	/// <summary>Reads the label's text, takes the markers out and starts from nothing.</summary>
	void Prepare()
	{
		mReset = false;
		mLabel = GetComponent<UILabel>();
		string raw = (mLabel != null) ? mLabel.text : string.Empty;
		StringBuilder shown = new StringBuilder(raw.Length);
		mMarkers.Clear();
		for (int i = 0; i < raw.Length; ++i)
		{
			if (raw[i] == '$')
			{
				string code = MarkerAt(raw, i + 1);
				if (code != null)
				{
					Marker m;
					m.at = shown.Length;
					m.code = code;
					mMarkers.Add(m);
					i += code.Length;
					continue;
				}
			}
			shown.Append(raw[i]);
		}
		mShown = shown.ToString();
		mNextMarker = 0;
		mOffset = 0;
		mNextChar = Time.realtimeSinceStartup;
		if (mLabel != null) mLabel.text = string.Empty;
	}

	static string MarkerAt(string text, int index)
	{
		for (int i = 0; i < MarkerCodes.Length; ++i)
		{
			string code = MarkerCodes[i];
			if (string.CompareOrdinal(text, index, code, 0, code.Length) == 0 && index + code.Length <= text.Length) return code;
		}
		return null;
	}

	void RaiseMarkers(int upTo)
	{
		while (mNextMarker < mMarkers.Count && mMarkers[mNextMarker].at <= upTo)
		{
			string code = mMarkers[mNextMarker].code;
			++mNextMarker;
			if (externalTrigger != null) externalTrigger(code);
		}
	}

	/// <summary>Ends an active typing: the rest of the text (when showAll), the remaining markers,
	/// then onFinished.</summary>
	void Complete(bool showAll)
	{
		if (!mActive) return;
		if (mReset)
		{
			// Not started yet: the label holds the new text unprocessed.
			if (!showAll)
			{
				mActive = false;
				RunOnFinished();
				return;
			}
			Prepare();
		}
		mActive = false;
		if (showAll)
		{
			mOffset = mShown.Length;
			if (mLabel != null) mLabel.text = mShown;
		}
		RaiseMarkers(int.MaxValue);
		RunOnFinished();
	}

	void RunOnFinished()
	{
		EventDelegate.Execute(onFinished);
	}
}
