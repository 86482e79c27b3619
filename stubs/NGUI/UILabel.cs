// Stand-in for NGUI's UILabel and NGUIText (NGUI is not available here). A label keeps its text and
// text settings. There is no font here, so printedSize is an estimate: full-width characters are
// fontSize wide, ASCII and half-width kana half that, lines wrap at the label width (unless it
// resizes freely), and each line is fontSize high plus spacingY between lines. Colour and other
// markup in [brackets] takes no space.
using System.Text.RegularExpressions;
using UnityEngine;

public static class NGUIText
{
	public enum Alignment { Automatic, Left, Center, Right, Justified }

	static readonly Regex Markup = new Regex(
		@"\[(?:[0-9a-fA-F]{6}|[0-9a-fA-F]{8}|-|/?[bisuc]|/?sub|/?sup|/?url(?:=[^\]]*)?)\]",
		RegexOptions.CultureInvariant);

	/// <summary>The text without NGUI markup such as [ff0000], [-], [b], [/url].</summary>
	internal static string StripSymbols(string text)
	{
		if (string.IsNullOrEmpty(text)) return text ?? string.Empty;
		return Markup.Replace(text, string.Empty);
	}

	/// <summary>Length of the markup tag starting at index, or 0 when there is none there.</summary>
	internal static int MarkupLength(string text, int index)
	{
		if (index >= text.Length || text[index] != '[') return 0;
		Match m = Markup.Match(text, index);
		return (m.Success && m.Index == index) ? m.Length : 0;
	}
}

public class UILabel : UIWidget
{
	public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

	[SerializeField] string mText = string.Empty;
	[SerializeField] int mFontSize = 16;
	[SerializeField] int mSpacingY = 0;
	[SerializeField] NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;
	[SerializeField] Overflow mOverflow = Overflow.ShrinkContent;

	public string text
	{
		get { return mText; }
		set
		{
			string v = value ?? string.Empty;
			if (mText == v) return;
			mText = v;
			MarkAsChanged();
			FitToText();
		}
	}

	public int fontSize
	{
		get { return mFontSize; }
		set
		{
			int v = Mathf.Clamp(value, 0, 256);
			if (mFontSize == v) return;
			mFontSize = v;
			MarkAsChanged();
			FitToText();
		}
	}

	public int spacingY
	{
		get { return mSpacingY; }
		set
		{
			if (mSpacingY == value) return;
			mSpacingY = value;
			MarkAsChanged();
			FitToText();
		}
	}

	public NGUIText.Alignment alignment
	{
		get { return mAlignment; }
		set { mAlignment = value; MarkAsChanged(); }
	}

	/// <summary>ResizeFreely sizes the label to its text, ResizeHeight only its height.</summary>
	public Overflow overflowMethod
	{
		get { return mOverflow; }
		set
		{
			if (mOverflow == value) return;
			mOverflow = value;
			MarkAsChanged();
			FitToText();
		}
	}

	/// <summary>Estimated size of the text as printed (see the file comment).</summary>
	public Vector2 printedSize
	{
		get
		{
			Vector2 size = Measure(mText, mOverflow == Overflow.ResizeFreely ? float.MaxValue : mWidth);
			if (mOverflow == Overflow.ShrinkContent || mOverflow == Overflow.ClampContent)
				size.y = Mathf.Min(size.y, mHeight);
			return size;
		}
	}

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		FitToText();
	}

	void FitToText()
	{
		if (mOverflow == Overflow.ResizeFreely)
		{
			Vector2 size = Measure(mText, float.MaxValue);
			SetSize(Mathf.CeilToInt(size.x), Mathf.CeilToInt(size.y));
		}
		else if (mOverflow == Overflow.ResizeHeight)
		{
			Vector2 size = Measure(mText, mWidth);
			SetSize(mWidth, Mathf.CeilToInt(size.y));
		}
	}

	Vector2 Measure(string raw, float maxWidth)
	{
		string plain = NGUIText.StripSymbols(raw);
		if (plain.Length == 0) return Vector2.zero;
		int lines = 0;
		float widest = 0f;
		string[] parts = plain.Split('\n');
		for (int p = 0; p < parts.Length; ++p)
		{
			++lines;
			float x = 0f;
			string line = parts[p];
			for (int i = 0; i < line.Length; ++i)
			{
				char ch = line[i];
				if (ch == '\r') continue;
				float cw = CharWidth(ch);
				if (x > 0f && x + cw > maxWidth)
				{
					widest = Mathf.Max(widest, x);
					++lines;
					x = 0f;
				}
				x += cw;
			}
			widest = Mathf.Max(widest, x);
		}
		float h = lines * mFontSize + (lines - 1) * mSpacingY;
		return new Vector2(widest, h);
	}

	float CharWidth(char ch)
	{
		bool narrow = ch < 0x80 || (ch >= 0xFF61 && ch <= 0xFF9F);
		return narrow ? mFontSize * 0.5f : mFontSize;
	}
}
