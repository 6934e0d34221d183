// Stand-in for NGUI (the UI library): UILabel, a text widget. Nothing is drawn; the text is laid
// out with plain metrics (a glyph is half the font size wide, a full one for CJK and other wide
// characters; a line is the font size high plus spacingY; NGUI's [..] markup takes no room) so
// that the printed size, the overflow handling and the character under a point are real.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Overflow
	{
		ShrinkContent,
		ClampContent,
		ResizeFreely,
		ResizeHeight,
	}

	public enum Crispness
	{
		Never,
		OnDesktop,
		Always,
	}

	struct Glyph
	{
		public int index;
		public float x, w;
	}

	static readonly Regex markup = new Regex(@"\G\[(?:-|/?[bius]|/?su[bp]|/?c|/url|url=[^\]]*|[0-9a-fA-F]{6}(?:[0-9a-fA-F]{2})?)\]");

	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	[SerializeField] int mSpacingY = 0;
	[SerializeField] Font mTrueTypeFont;
	[SerializeField] UIFont mFont;
	[SerializeField] Overflow mOverflow = Overflow.ShrinkContent;
	[SerializeField] NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;

	/// <summary>
	/// These settings are only stored: nothing in this stub reads them, whereas NGUI uses them when
	/// it builds the label's geometry.
	/// </summary>
	public Crispness keepCrispWhenShrunk = Crispness.OnDesktop;
	public bool supportEncoding = true;
	public bool applyGradient = false;
	public Color gradientTop = Color.white;
	public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f);

	List<List<Glyph>> mLines;
	int mPrintedFontSize;
	Vector2 mPrintedSize;

	public string text
	{
		get { return mText; }
		set
		{
			if (value == null) value = "";
			if (mText == value) return;
			mText = value;
			MarkAsChanged();
		}
	}

	public int fontSize
	{
		get { return mFontSize; }
		set { if (mFontSize != value) { mFontSize = value; MarkAsChanged(); } }
	}

	public int spacingY
	{
		get { return mSpacingY; }
		set { if (mSpacingY != value) { mSpacingY = value; MarkAsChanged(); } }
	}

	public Font trueTypeFont
	{
		get { return mTrueTypeFont; }
		set { if (mTrueTypeFont != value) { mTrueTypeFont = value; MarkAsChanged(); } }
	}

	public UIFont bitmapFont
	{
		get { return mFont; }
		set { if (mFont != value) { mFont = value; MarkAsChanged(); } }
	}

	public Overflow overflowMethod
	{
		get { return mOverflow; }
		set { if (mOverflow != value) { mOverflow = value; MarkAsChanged(); } }
	}

	public NGUIText.Alignment alignment
	{
		get { return mAlignment; }
		set { if (mAlignment != value) { mAlignment = value; MarkAsChanged(); } }
	}

	/// <summary>Size of the text as printed (after wrapping, shrinking or clamping).</summary>
	public Vector2 printedSize
	{
		get
		{
			if (mLines == null) ProcessText();
			return mPrintedSize;
		}
	}

	/// <summary>
	/// Lays the text out at once on every change, where NGUI only marks the label for processing
	/// and does the work later; each setter that changes a value therefore redoes the whole layout
	/// right away.
	/// </summary>
	public override void MarkAsChanged()
	{
		ProcessText();
	}

	/// <summary>Index in text of the printed character under the world position, or -1.</summary>
	public int GetCharacterIndexAtPosition(Vector3 worldPos)
	{
		if (mLines == null) ProcessText();
		Vector3 p = transform.InverseTransformPoint(worldPos);
		Vector2 po = pivotOffset;
		float top = (1f - po.y) * mPrintedSize.y;
		float left = -po.x * mWidth;
		for (int li = 0; li < mLines.Count; ++li)
		{
			float y0 = top - li * (mPrintedFontSize + mSpacingY);
			if (p.y > y0 || p.y < y0 - mPrintedFontSize) continue;
			List<Glyph> line = mLines[li];
			float x0 = left + AlignFactor(po) * (mWidth - LineWidth(line));
			foreach (Glyph g in line)
			{
				if (p.x >= x0 + g.x && p.x < x0 + g.x + g.w) return g.index;
			}
		}
		return -1;
	}

	float AlignFactor(Vector2 po)
	{
		switch (mAlignment)
		{
			case NGUIText.Alignment.Automatic: return po.x;
			case NGUIText.Alignment.Center: return 0.5f;
			case NGUIText.Alignment.Right: return 1f;
			default: return 0f;
		}
	}

	static float LineWidth(List<Glyph> line)
	{
		if (line.Count == 0) return 0f;
		Glyph last = line[line.Count - 1];
		return last.x + last.w;
	}

	float TextHeight(int lines, int size) { return lines == 0 ? 0f : lines * size + (lines - 1) * mSpacingY; }

	/// <summary>Lays the text out again and applies the overflow method.</summary>
	void ProcessText()
	{
		int size = Mathf.Max(mFontSize, 1);
		bool wrap = mOverflow != Overflow.ResizeFreely;
		List<List<Glyph>> lines = Layout(size, wrap ? mWidth : float.MaxValue);
		if (mOverflow == Overflow.ShrinkContent)
		{
			while (size > 1 && TextHeight(lines.Count, size) > mHeight)
			{
				--size;
				lines = Layout(size, mWidth);
			}
		}
		else if (mOverflow == Overflow.ClampContent)
		{
			while (lines.Count > 0 && TextHeight(lines.Count, size) > mHeight) lines.RemoveAt(lines.Count - 1);
		}

		float w = 0f;
		foreach (List<Glyph> line in lines) w = Mathf.Max(w, LineWidth(line));
		mLines = lines;
		mPrintedFontSize = size;
		mPrintedSize = new Vector2(w, TextHeight(lines.Count, size));

		if (mOverflow == Overflow.ResizeFreely) mWidth = Mathf.CeilToInt(mPrintedSize.x);
		if (mOverflow == Overflow.ResizeFreely || mOverflow == Overflow.ResizeHeight) mHeight = Mathf.CeilToInt(mPrintedSize.y);
	}

	List<List<Glyph>> Layout(int size, float maxWidth)
	{
		List<List<Glyph>> lines = new List<List<Glyph>>();
		if (string.IsNullOrEmpty(mText)) return lines;
		List<Glyph> cur = new List<Glyph>();
		float x = 0f;
		for (int i = 0; i < mText.Length; )
		{
			if (supportEncoding && mText[i] == '[')
			{
				Match m = markup.Match(mText, i);
				if (m.Success) { i += m.Length; continue; }
			}
			char c = mText[i];
			if (c == '\n')
			{
				lines.Add(cur);
				cur = new List<Glyph>();
				x = 0f;
				++i;
				continue;
			}
			if (c == '\r') { ++i; continue; }
			float w = c >= '\u2E80' ? size : size * 0.5f;
			if (cur.Count > 0 && x + w > maxWidth)
			{
				lines.Add(cur);
				cur = new List<Glyph>();
				x = 0f;
				if (c == ' ') { ++i; continue; }
			}
			Glyph g;
			g.index = i;
			g.x = x;
			g.w = w;
			cur.Add(g);
			x += w;
			++i;
		}
		lines.Add(cur);
		return lines;
	}
}
