/*
 * Builds and scrolls a credits screen. The text is assembled from the "credits" data file: node 0
 * holds styles, size, speed and line width, and later nodes are lines tagged by type. Update moves
 * the text upward each frame until its bottom passes the top of the main orthographic camera's
 * view, then records that the credits were watched and navigates back. Inline %key% markers are
 * replaced with localized strings.
 */
using System.Text;
using UnityEngine;

public class Credits : MonoBehaviour
{
	public TextMesh creditsText;

	/// <summary>
	/// Units per second read from the data; it stays 0, so the text never moves, when no DataMgr
	/// exists.
	/// </summary>
	float speed = 0;

	void Start()
	{
		if(DataMgr.Instance)
		{
			FillCreditsText();
		}
	}

	void Update()
	{
		Vector3 pos = creditsText.transform.localPosition;
		pos.y += speed * Time.deltaTime;

		creditsText.transform.localPosition = pos;

		// The text has left the screen once the bottom of its bounds is above the camera's top
		// edge at y plus orthographicSize.
		if(creditsText.renderer.bounds.min.y > Camera.main.transform.position.y + Camera.main.orthographicSize)
		{
			SaveData.Instance.GetPrivateData().GetLocalData().SetValue("watched_the_credits", true);

			HUDMgr.Instance.GoBack();
		}
	}

	void FillCreditsText()
	{
		StringBuilder sb = new StringBuilder();

		DataArray creditsFile = DataMgr.Instance.GetFileArray("credits");

		DataArray creditsData = creditsFile.GetArray(0);

		string creditsHeadingStyleOpen = creditsData.GetArrayWithTag("heading_style").GetTaggedString("open");
		string creditsHeadingStyleClose = creditsData.GetArrayWithTag("heading_style").GetTaggedString("close");
		string creditsHeading2StyleOpen = creditsData.GetArrayWithTag("heading2_style").GetTaggedString("open");
		string creditsHeading2StyleClose = creditsData.GetArrayWithTag("heading2_style").GetTaggedString("close");
		string creditsCenteredStyleOpen = creditsData.GetArrayWithTag("centered_style").GetTaggedString("open");
		string creditsCenteredStyleClose = creditsData.GetArrayWithTag("centered_style").GetTaggedString("close");

		creditsText.fontSize = creditsData.GetArrayWithTag("default").GetTaggedInt("size");
		speed = creditsData.GetArrayWithTag("default").GetTaggedInt("speed");

		// While true, lines are dropped. A "start_platform" whose second value is anything but
		// "and" turns this on, and "end_platform" turns it off.
		bool shouldShowPlatfromCredit = false;

		for (int i = 1; i < creditsFile.GetNumNodes(); i++) 
		{
			DataArray creditsLine = creditsFile.GetArray(i);

			if(creditsLine.GetNumNodes() == 0)
			{
				sb.Append("\n");
				continue;
			}

			string areaType = creditsLine.GetString(0);

			if(areaType == "start_platform")
			{
				string platformType = creditsLine.GetString(1);
				
				if(platformType != "and")
				{
					shouldShowPlatfromCredit = true;
				}
			}
			else if(areaType == "end_platform")
			{
				shouldShowPlatfromCredit = false;
			}

			if(shouldShowPlatfromCredit)
			{
				continue;
			}

			if(areaType == "space")
			{
				// Wraps two newlines in a size tag so the blank gap's height follows the given
				// character size.
				int charHeight = creditsLine.GetInt(1);

				sb.Append("<size=" + charHeight + ">");
				sb.Append("\n");
				sb.Append("\n");
				sb.Append("</size>");
			}
			else if(areaType == "centered")
			{
				sb.Append(creditsCenteredStyleOpen);
				sb.Append(GetFormattedText(creditsLine.GetString(1)));
				sb.Append(creditsCenteredStyleClose);
				sb.Append("\n");
			}
			else if(areaType == "heading")
			{
				sb.Append(creditsHeadingStyleOpen);
				sb.Append(GetFormattedText(creditsLine.GetString(1)));
				sb.Append(creditsHeadingStyleClose);
				sb.Append("\n");
			}
			else if(areaType == "heading2")
			{
				sb.Append(creditsHeading2StyleOpen);
				sb.Append(GetFormattedText(creditsLine.GetString(1)));
				sb.Append(creditsHeading2StyleClose);
				sb.Append("\n");
			}

		}

		// Uses the "max_chars_per_line" tag, falling back to 50 when it is absent.
		creditsText.text = Utl.SpaceString(sb.ToString(), creditsData.GetTaggedInt("max_chars_per_line", 50));
	}

	/// <summary>
	/// Replaces each %key% with TextDataMgr's string for that key, so "By %studio%!" becomes "By "
	/// + lookup("studio") + "!". A '%' with no closing partner takes the rest of the string as its
	/// key.
	/// </summary>
	string GetFormattedText(string s)
	{
		int index = 0;

		string ret = string.Empty;

		while(index != -1)
		{
			int start = index;

			index = s.IndexOf('%', index);

			if(index != -1)
			{
				ret += s.Substring(start, index - start);

				index += 1;

				int endIndex = s.IndexOf('%', index);
				
				if(endIndex == -1)
				{
					endIndex = s.Length;
				}
				
				string replacement = s.Substring(index, endIndex - index);
				
				ret += TextDataMgr.Instance.GetString(replacement);

				// Scanning continues after the closing '%'. When the key ran to the end, -1 ends
				// the loop.
				index = endIndex < s.Length ? endIndex + 1 : -1;
			}
			else
			{
				ret += s.Substring(start, s.Length - start);
			}
		}

		return ret;
	}
}
