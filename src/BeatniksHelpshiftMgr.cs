/*
 * Opens the Helpshift FAQ screens through a static Instance, which the latest Awake sets and
 * OnDestroy clears only if it still points to this object.
 */
using UnityEngine;

/// <summary>
/// The support FAQs, shown by the Helpshift SDK.
/// </summary>
public class BeatniksHelpshiftMgr : MonoBehaviour
{
	public static BeatniksHelpshiftMgr Instance { get; private set; }

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	public void ShowFAQs()
	{
		Helpshift.ShowFAQs();
	}

	public void ShowFAQSection(int section)
	{
		// The int section id is passed to Helpshift as its decimal text, so 12 becomes "12".
		Helpshift.ShowFAQSection(section.ToString());
	}

	public void ShowSingleFAQ(int faq)
	{
		Helpshift.ShowSingleFAQ(faq.ToString());
	}
}
