/*
 * A popup with two choice buttons. After the base setup, each button's label comes from the "text"
 * of the option_left or option_right sub-entry. A press posts a choice event to analytics, plays
 * the click sound and raises OnOptionSelected with that option's "value". The popup closes unless
 * a handler clears args.dismiss.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupOptions : Popup
{
	public UILabel leftOption;
	public UILabel rightOption;

	public delegate void PopupOptionsHandler(object sender, PopupOptionsArgs args);
	public event PopupOptionsHandler OnOptionSelected;

	public class PopupOptionsArgs : System.EventArgs
	{
		public int value;
		public bool dismiss;
		public PopupOptionsArgs(int value)
		{
			this.value = value;
			// Dismissing is the default; a handler may set it to false to keep the popup open
			// after the choice.
			dismiss = true;
		}
	}

	public override void InitializeFromDta(DataArray arr)
	{
		// The base call must come first, since it stores arr, which CreateButton reads.
		base.InitializeFromDta(arr);
		
		CreateButton("option_left", leftOption);
		CreateButton("option_right", rightOption);
	}

	public void CreateButton(string tag, UILabel button)
	{
		DataArray child = arr.GetArrayWithTag(tag);
		string text = child.GetTaggedString("text");
		button.text = TextDataMgr.Instance.GetString(text);
	}

	public void LeftOptionHit()
	{
		Dictionary<string, object> extraInfo = new Dictionary<string, object>();
		extraInfo.Add("choice", arr.GetArrayWithTag("option_left").GetTaggedString("text"));
		Analytics.Instance.PostEventWithTimestamp("popup_made_choice_" + arr.GetString(0), extraInfo);

		HUDMgr.Instance.PlayClickOn();
		PopupOptionsArgs args = new PopupOptionsArgs(arr.GetArrayWithTag("option_left").GetTaggedInt("value"));
		if (OnOptionSelected != null)
		{
			OnOptionSelected(this, args);
		}
		// Read after every handler has run, so any of them can veto the close.
		if (args.dismiss)
		{
			Dismiss();
		}
	}

	public void RightOptionHit()
	{
		Dictionary<string, object> extraInfo = new Dictionary<string, object>();
		extraInfo.Add("choice", arr.GetArrayWithTag("option_right").GetTaggedString("text"));
		Analytics.Instance.PostEventWithTimestamp("popup_made_choice_" + arr.GetString(0), extraInfo);

		HUDMgr.Instance.PlayClickOn();
		PopupOptionsArgs args = new PopupOptionsArgs(arr.GetArrayWithTag("option_right").GetTaggedInt("value"));
		if (OnOptionSelected != null)
		{
			OnOptionSelected(this, args);
		}
		if (args.dismiss)
		{
			Dismiss();
		}
	}
}
