// Stand-in for NGUI's NGUIText: the settings a label hands over and its word wrapping, measured with a fixed glyph width (no font, no drawing).
using System;
using System.Text;
using UnityEngine;

public static class NGUIText
{
	// Set by UILabel.UpdateNGUIText.
	internal static int fontSize = 16;
	internal static float spacingX = 0f;
	internal static float spacingY = 0f;
	internal static float rectWidth = 1000000f;
	internal static float rectHeight = 1000000f;
	internal static int maxLines = 0;
	internal static bool encoding = true;

	// Every glyph is taken as half the font size wide.
	internal static float glyphWidth { get { return fontSize * 0.5f + spacingX; } }
	internal static float finalLineHeight { get { return fontSize + spacingY; } }

	// Length of the BBCode symbol ([RRGGBB], [-], [b], [url=...]...) starting at index, or 0.
	internal static int SymbolLength(string text, int index)
	{
		if (!encoding || text[index] != '[') return 0;
		int close = text.IndexOf(']', index + 1);
		if (close < 0) return 0;
		string inner = text.Substring(index + 1, close - index - 1);
		switch (inner)
		{
			case "-": case "b": case "/b": case "i": case "/i": case "u": case "/u": case "s": case "/s":
			case "sub": case "/sub": case "sup": case "/sup": case "c": case "/c": case "/url":
				return inner.Length + 2;
		}
		if (inner.StartsWith("url=")) return inner.Length + 2;
		if (inner.Length != 2 && inner.Length != 6 && inner.Length != 8) return 0;
		foreach (char ch in inner)
			if (!Uri.IsHexDigit(ch)) return 0;
		return inner.Length + 2;
	}

	internal static string StripSymbols(string text)
	{
		if (string.IsNullOrEmpty(text)) return text ?? string.Empty;
		StringBuilder sb = new StringBuilder(text.Length);
		for (int i = 0; i < text.Length; ++i)
		{
			int n = SymbolLength(text, i);
			if (n > 0) { i += n - 1; continue; }
			sb.Append(text[i]);
		}
		return sb.ToString();
	}

	// Size of already wrapped text: the widest line by the number of lines.
	internal static Vector2 CalculatePrintedSize(string text)
	{
		if (string.IsNullOrEmpty(text)) return new Vector2(0f, 0f);
		string[] lines = StripSymbols(text).Split('\n');
		int longest = 0;
		foreach (string line in lines) longest = Math.Max(longest, line.Length);
		return new Vector2(longest * glyphWidth, lines.Length * finalLineHeight - spacingY);
	}

	// Breaks the text into lines no wider than rectWidth, at spaces where it can; false when the lines
	// allowed by maxLines and rectHeight could not hold all of it (finalText then holds the lines that fit).
	public static bool WrapText(string text, out string finalText)
	{
		finalText = string.Empty;
		if (string.IsNullOrEmpty(text)) return true;

		float gw = glyphWidth;
		int lineLimit = maxLines > 0 ? maxLines : int.MaxValue;
		if (rectHeight < 1000000f && finalLineHeight > 0f)
			lineLimit = Math.Min(lineLimit, Math.Max(1, (int)((rectHeight + spacingY) / finalLineHeight)));

		StringBuilder sb = new StringBuilder(text.Length + 8);
		int lines = 1;
		float lineWidth = 0f;
		int lastSpace = -1;
		float widthAfterSpace = 0f;

		for (int i = 0; i < text.Length; ++i)
		{
			int symbol = SymbolLength(text, i);
			if (symbol > 0)
			{
				sb.Append(text, i, symbol);
				i += symbol - 1;
				continue;
			}
			char c = text[i];
			bool overflow = lineWidth > 0f && lineWidth + gw > rectWidth;
			if (c == '\n' || (overflow && c == ' '))
			{
				// An explicit break, or a space that would pass the edge, ends the line.
				if (lines >= lineLimit) { finalText = sb.ToString(); return false; }
				sb.Append('\n');
				++lines;
				lineWidth = 0f;
				lastSpace = -1;
				widthAfterSpace = 0f;
				continue;
			}
			while (lineWidth > 0f && lineWidth + gw > rectWidth)
			{
				if (lines >= lineLimit)
				{
					finalText = lastSpace >= 0 ? sb.ToString(0, lastSpace) : sb.ToString();
					return false;
				}
				if (lastSpace >= 0)
				{
					// The word moves down: the last space becomes the break.
					sb[lastSpace] = '\n';
					lineWidth = widthAfterSpace;
				}
				else
				{
					// A word longer than the line is cut.
					sb.Append('\n');
					lineWidth = 0f;
				}
				++lines;
				lastSpace = -1;
				widthAfterSpace = 0f;
			}
			sb.Append(c);
			lineWidth += gw;
			if (c == ' ') { lastSpace = sb.Length - 1; widthAfterSpace = 0f; }
			else widthAfterSpace += gw;
		}
		finalText = sb.ToString();
		return true;
	}
}
