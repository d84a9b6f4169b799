/*
 * Builds one on-screen popup from a DataArray entry. InitializeFromDta must run first: it stores
 * the entry, fills the labels, picks and spawns an image, loads an optional sound, reads the pause
 * flag and sets the manager's blocking. OnEnable and OnDisable then show and hide the image and
 * add and remove the time pauser, and they follow PopupMgr's queue switching popups on and off.
 * Dismiss runs once, reports to listeners and hands the popup back to PopupMgr, which shows the
 * next popup in the queue.
 */
using UnityEngine;
using System.Collections;

public class Popup : MonoBehaviour
{
	// These are in this file so they can be on Popup and not PopupText
	public UILabel title;
	public UILabel description;
	private bool pauses;
	private GameObject image;
	
	/// <summary>
	/// The popup's entry; element 0 is its name, and GetName, the analytics events and the default
	/// description key use it.
	/// </summary>
	protected DataArray arr;

	public DefaultHandler OnDismissed;

	public AudioClip sfx;
	private bool didDismiss;

	public virtual void InitializeFromDta(DataArray arr)
	{
		this.arr = arr;

		AddTagToUILabel(title, "title", string.Empty, true);
		// With no description tag, the key is built from the name, for example "intro" becomes
		// "intro_popup_desc".
		AddTagToUILabel (description, "description", arr.GetString (0) + "_popup_desc", true);

		PopupType popupType = (PopupType)arr.GetTaggedInt("type");
		string[] imageDefaults;
		// For these types the default image is the empty string, so no image is spawned unless the
		// entry names one.
		if (popupType == PopupType.kCenteredText || popupType == PopupType.kCenterLeftText)
		{
			imageDefaults = new string[]{""};
		}
		else if (popupType == PopupType.kLeftText)
		{
			imageDefaults = new string[]{"dr_science_gesture_bottom_left"};
		}
		else if (popupType == PopupType.kRightText)
		{
			imageDefaults = new string[]{"dr_science_papers_bottom_right"};
		}
		else
		{
			imageDefaults = new string[]{"dr_science_papers01", "dr_science_gesture01", "dr_science_thinking01"};
		}

		// An explicit image tag wins; otherwise one default is picked at random, one of three for
		// the generic types.
		string imageName = arr.GetTaggedString("image", imageDefaults[Random.Range(0, imageDefaults.Length)]);
		if (imageName != string.Empty)
		{
			GameObject imgPrefab = PopupMgr.Instance.GetPopupImage(imageName);
			if (imgPrefab == null)
			{
				BeatniksDebugMgr.LogWarning("Unable to load popup image " + imageName);
			}
			else
			{
				image = Instantiate(imgPrefab) as GameObject;
				image.transform.parent = PopupMgr.Instance.uiRoot.transform;
				image.transform.localPosition = imgPrefab.transform.localPosition;
				image.transform.localScale = imgPrefab.transform.localScale;
				image.GetOrAddComponent<NarratorPopup>().hat.SetActive(arr.GetTaggedBool("hat", false));
				
				// image is instantiated in the middle of an OnEnable, so we have to explicitly call OnDisable for the image here
				if (enabled)
					image.SetActive(false);
			}
		}
		

		string sfxString = arr.GetTaggedString("sfx", string.Empty);
		if (sfxString != string.Empty) {
			AudioClip clip = PopupMgr.Instance.GetPopupAudio(sfxString);
			if (clip == null)
			{
				BeatniksDebugMgr.LogWarning("Unable to load popup sfx " + sfxString);
			}
			else
			{
				sfx = clip;
			}
		}
	
		pauses = arr.GetTaggedBool("pause", false);

		// Each popup applies its own blocking flag, overwriting whatever the previous popup set.
		PopupMgr.Instance.SetBlocking(GetBlocking());
	}

	public bool GetBlocking()
	{
		// Reads the entry directly, so it is only valid after InitializeFromDta.
		return arr.GetTaggedBool("blocking", false); 
	}

	void OnDisable()
	{
		if (image) image.SetActive(false);

		if (pauses)
		{
			TimeMgr.Instance.RemovePauser(this);
		}
	}
	
	void OnEnable()
	{
		HUDMgr.Instance.toastRoot.AddBlocker(gameObject);

		if (image) image.SetActive(true);

		if (pauses)
		{
			TimeMgr.Instance.AddPauser(this);
		}
		if (collider)
		{
			// The popup's own collider is turned off while it is shown.
			collider.enabled = false;
		}

		StartCoroutine(PlaySFXWhenDoneLoading());
	}

	IEnumerator PlaySFXWhenDoneLoading()
	{
		// Waits a frame, then, if a loading screen is up, polls each frame until it hides and
		// waits another frame, so the sound does not play under the loading screen.
		yield return new WaitForEndOfFrame();
		if (LoadingScreen.Instance.IsShowing())
		{
			while (LoadingScreen.Instance.IsShowing())
			{
				yield return null;
			}
			yield return new WaitForEndOfFrame();
		}

		if (sfx)
		{
			AudioSource.PlayClipAtPoint(sfx, transform.position);
		}
	}

	void Start()
	{
		Analytics.Instance.PostEventWithTimestamp("popup_message_" + arr.GetString(0));
	}

	void OnDestroy()
	{
		if (HUDMgr.Instance)
		{
			HUDMgr.Instance.toastRoot.RemoveBlocker(gameObject);
		}

		if (image != null)
		{
			Destroy(image);
		}

		if (pauses && TimeMgr.Instance)
		{
			TimeMgr.Instance.RemovePauser(this);
		}
	}

	public virtual void Dismiss()
	{
		// Guards against the event, analytics and destruction running twice when Dismiss is
		// reached from more than one path.
		if (didDismiss) return;
		didDismiss = true;

		if (ShouldFireDismissEvent()) {
			Analytics.Instance.PostEventWithTimestamp ("dismiss_message_" + arr.GetString(0));
		}

		if (OnDismissed != null)
		{
			OnDismissed(this, null);
		}
		// Destroy is deferred to the end of the frame, so DismissPopup can still read p.gameObject
		// to remove it from the queue.
		Destroy(gameObject);
		PopupMgr.Instance.DismissPopup(this);
	}

	protected void AddTagToUILabel(UILabel label, string tag, string defaultString, bool color)
	{
		if (label) 
		{
			string tagStr = arr.GetTaggedString(tag, defaultString);
			// An empty tag or default clears the label instead of passing an empty key to text
			// processing.
			if (tagStr == string.Empty)
			{
				label.text = string.Empty;
			}
			else
			{
				label.text = TextDataMgr.Instance.GetProcessedString(tagStr, color, label.color);
				if (color) label.color = Color.white; // Since AddTagToUILabel does this processing, we don't need to do it in PopupText
			}
		}
	}

	public string GetName()
	{
		return arr.GetString(0);
	}

	private bool ShouldFireDismissEvent()
	{
		return arr.GetTaggedBool ("dismiss_event", false);
	}

}
