/*
 * A popup with a text field and a confirm button. Setup applies the entry's char_limit and fills
 * the field's default text and the button label without color processing. Each edit strips
 * characters matching a fixed pattern. Confirm posts the entered text to analytics, raises
 * OnTextEntered with it, plays the click sound and dismisses the popup.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using System.Collections.Generic;

public class PopupTextEntry : Popup
{
	public delegate void PopupTextEntryHandler(object sender, PopupTextEntryArgs args);
	public event PopupTextEntryHandler OnTextEntered;
	
	public UILabel confirm;
	public UIInput input;

	public class PopupTextEntryArgs : System.EventArgs
	{
		public string text;

		public PopupTextEntryArgs(string text)
		{
			this.text = text;
		}
	}

	public override void InitializeFromDta(DataArray arr)
	{
		base.InitializeFromDta(arr);

		input.characterLimit = arr.GetTaggedInt("char_limit");
		
		AddTagToUILabel(input.label,   "default_text", string.Empty, false);
		AddTagToUILabel(confirm, "button",        string.Empty, false);
	}

	public void OnTextChanged()
	{
		// Removes @, square brackets, slashes and several Unicode symbol ranges, including
		// surrogate-pair ranges; the Regex is rebuilt on every change.
		Regex pattern = new Regex(@"[\@\[\]\\\/]|[\uFE00-\uFE0F]|[\u2000-\u20FF]|[\u2A00-\u2BFF]|[\u2500-\u27BF]|[\uFE00-\uFE0F]|\uD83C[\uDC00-\uDFFF]|\uD83D[\uDE00-\uDE4F|\uDE80-\uDEC0|\uDE81-\uDEC5|\uDC00-\uDDFF]");
		input.value = pattern.Replace(input.value, string.Empty);
	}

	public void ConfirmHit()
	{
		Dictionary<string, object> extraInfo = new Dictionary<string, object>();
		extraInfo.Add("text_entered", input.value);
		Analytics.Instance.PostEventWithTimestamp("popup_text_entered_" + arr.GetString(0), extraInfo);

		if (OnTextEntered != null)
		{
			// Listeners get the text exactly as it stands after filtering.
			OnTextEntered(this, new PopupTextEntryArgs(input.value));
		}
		HUDMgr.Instance.PlayClickOn();
		Dismiss();
	}
}
