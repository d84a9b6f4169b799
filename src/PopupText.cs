/*
 * Reveals a popup's description letter by letter. InitializeFromDta strips the bracketed markup
 * tags from the text and remembers where each stood. Update moves a cursor forward at a set speed
 * in characters per second, puts the tags back as the cursor passes them, and shows the rest of
 * the text in hiddenTextColor. A full press and release while the text is still being revealed
 * shows all of it; a press and release after that dismisses the popup.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupText : Popup
{
	private bool hasMouseBeenUp;
	private bool mouseDown;

	private string text;
	private float textCursorPosition;
	private int lastCursorPos;

	private bool talking = true;
	private float normalTextSpeed = 50.0f;
	private float fastTextSpeed = 120.0f;

	/// <summary>
	/// With the default color, Start builds the tag "[EBEBF0]" (235 is EB, 240 is F0 in hex).
	/// </summary>
	public Color hiddenTextColor = new Color(235.0f / 255.0f, 235.0f / 255.0f, 240.0f / 255.0f);
	private string hiddenTextColorHex = string.Empty;

	/// <summary>
	/// Keys are positions in the original, untagged-and-tagged text; values are the tag strings
	/// removed at those positions.
	/// </summary>
	private Dictionary<int, string> BBCodeTags = new Dictionary<int, string>();

	bool usesTapCooldown = false;
	float timeSinceLastTap = 0;

	void Start()
	{
		string redHex = ((int)(hiddenTextColor.r * 255.0f)).ToString("X2");
		string greenHex = ((int)(hiddenTextColor.g * 255.0f)).ToString("X2");
		string blueHex = ((int)(hiddenTextColor.b * 255.0f)).ToString("X2");

		hiddenTextColorHex = "[" + redHex + greenHex + blueHex + "]";
	}

	public override void InitializeFromDta(DataArray arr)
	{
		base.InitializeFromDta(arr);

		text = ProcessTags(description.text);
		// Blocking is forced on while the text is being revealed, and the entry's own flag is
		// applied once the reveal ends.
		usesTapCooldown = arr.GetTaggedBool ("use_tap_cooldown", false);
		PopupMgr.Instance.SetBlocking(true);

	}

	void Update()
	{
		if (!usesTapCooldown) {
			// A press only counts after the button has been seen up, so a finger still down from
			// an earlier tap does not skip or close.
			if (!hasMouseBeenUp)
			{
				if (!Input.GetMouseButton(0))
				{
					hasMouseBeenUp = true;
				}
			}
		}
		else {
			timeSinceLastTap += Time.deltaTime;

			if (Input.GetMouseButtonDown(0)) {
				timeSinceLastTap = 0;
			}

			// With the cooldown, a press also needs 0.5 s of unscaled-free frame time since the
			// last press, and the button must be up.
			if (timeSinceLastTap > 0.5f && !Input.GetMouseButton(0)) {
				hasMouseBeenUp = true;
			}
		}

		if (mouseDown)
		{
			if (!Input.GetMouseButton(0))
			{
				if (talking)
				{
					// Jumps the cursor to the end; the next frame's loop puts back every remaining
					// tag and ends the reveal.
					textCursorPosition = text.Length;
					hasMouseBeenUp = false;
					mouseDown = false;
					PopupMgr.Instance.SetBlocking(GetBlocking());
				}
				else
				{
					Dismiss();
					
					HUDMgr.Instance.PlayClickOn();
				}
			}
		}
		
		if (hasMouseBeenUp)
		{
			if (Input.GetMouseButton(0))
			{
				mouseDown = true;
			}
		}

		if (talking)
		{
			// Uses unscaled time so the reveal keeps moving while the game is paused; for example
			// 50 characters per second at 60 fps is about 0.83 characters per frame.
			textCursorPosition += Time.unscaledDeltaTime *
				((InputFilter.Instance.mOutputTouches.Count == 0) ? normalTextSpeed : fastTextSpeed);
			
			int cursorPos = (int)textCursorPosition;

			for (int i = lastCursorPos; i < cursorPos; i++)
			{
				string tag = "";
				if (BBCodeTags.TryGetValue(i, out tag))
				{
					// Putting a tag back lengthens text, so the cursor jumps past the tag and the
					// loop bound grows with it, leaving positions aligned with the original tagged
					// string.
					text = text.Substring(0, i) + tag + text.Substring(i);
					textCursorPosition += tag.Length;
					cursorPos = (int)Mathf.Min(textCursorPosition, text.Length);
				}
			}

			if (cursorPos > text.Length)
			{
				cursorPos = text.Length;
				talking = false;
				PopupMgr.Instance.SetBlocking(GetBlocking());
			}
			lastCursorPos = (int)textCursorPosition;

			// The hidden-color tag before the unrevealed part keeps that text in the label but
			// shows it in hiddenTextColor.
			description.text = text.Substring(0, cursorPos) + 
				hiddenTextColorHex + text.Substring(cursorPos);
		}
	}

	private string ProcessTags(string str)
	{
		int delta = 0;
		BBCodeTags.Clear();
		for (int i = 0; i < str.Length; i++)
		{
			if (str[i] == '[')
			{
				for (int j = i + 1; j < str.Length; j++)
				{
					if (str[j] == ']')
					{
						string match = str.Substring(i, j-i+1);
						// i + delta turns the index in the shortened string back into the tag's
						// original position; for "[FF0000]ab[-]c", the keys are 0 and 10.
						BBCodeTags[i + delta] = match;
						str = str.Remove(i, match.Length);
						delta += match.Length;
						break;
					}
				}
			}
		}
		return str;
	}
}
