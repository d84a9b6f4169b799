// Stand-in for NGUI's UILabel: keeps its text and wraps it to its size (NGUIText), no font and no drawing.
using System;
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

	[SerializeField] string mText = string.Empty;
	[SerializeField] int mFontSize = 16;
	[SerializeField] Overflow mOverflow = Overflow.ShrinkContent;
	[SerializeField] int mMaxLineCount = 0;

	[NonSerialized] string mProcessedText;
	[NonSerialized] int mPrintedSize;
	[NonSerialized] bool mProcessing;

	public string text
	{
		get { return mText; }
		set
		{
			mText = value ?? string.Empty;
			ProcessText();
		}
	}

	public int fontSize
	{
		get { return mFontSize; }
		set { value = Mathf.Clamp(value, 0, 256); if (mFontSize != value) { mFontSize = value; ProcessText(); } }
	}

	public Overflow overflowMethod
	{
		get { return mOverflow; }
		set { if (mOverflow != value) { mOverflow = value; ProcessText(); } }
	}

	// 0 means no limit.
	public int maxLineCount
	{
		get { return mMaxLineCount; }
		set { if (mMaxLineCount != value) { mMaxLineCount = Mathf.Max(value, 0); ProcessText(); } }
	}

	// The text as wrapped (and cut) to the label's size.
	public string processedText
	{
		get { if (mProcessedText == null) ProcessText(); return mProcessedText; }
	}

	// Hands this label's settings to NGUIText, for WrapText and the size of printed text.
	public void UpdateNGUIText()
	{
		UpdateNGUIText(mPrintedSize > 0 ? mPrintedSize : mFontSize);
	}

	void UpdateNGUIText(int size)
	{
		NGUIText.fontSize = size;
		NGUIText.spacingX = 0f;
		NGUIText.spacingY = 0f;
		NGUIText.maxLines = mMaxLineCount;
		NGUIText.encoding = true;
		NGUIText.rectWidth = mOverflow == Overflow.ResizeFreely ? 1000000f : mWidth;
		NGUIText.rectHeight = mOverflow == Overflow.ResizeFreely || mOverflow == Overflow.ResizeHeight ? 1000000f : mHeight;
	}

	void ProcessText()
	{
		if (mProcessing) return;
		mProcessing = true;
		string final;
		int size = mFontSize;
		UpdateNGUIText(size);
		bool fits = NGUIText.WrapText(mText, out final);
		// ShrinkContent lowers the font size until the whole text fits.
		while (!fits && mOverflow == Overflow.ShrinkContent && size > 1)
		{
			UpdateNGUIText(--size);
			fits = NGUIText.WrapText(mText, out final);
		}
		mPrintedSize = size;
		mProcessedText = final;
		if (mOverflow == Overflow.ResizeFreely || mOverflow == Overflow.ResizeHeight)
		{
			Vector2 printed = NGUIText.CalculatePrintedSize(final);
			int w = mOverflow == Overflow.ResizeFreely ? Mathf.Max(2, Mathf.CeilToInt(printed.x)) : mWidth;
			int h = Mathf.Max(2, Mathf.CeilToInt(printed.y));
			SetDimensions(w, h);
		}
		mProcessing = false;
	}

	protected override void OnResize() { ProcessText(); }
}
