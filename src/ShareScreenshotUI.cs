/*
 * Runs the screenshot sharing panel: ShareScreenshot shows a captured texture scaled to fit, the
 * player picks save, Twitter or Facebook, and ChangeState drives the animator and the submit,
 * check, cross and spinner objects for each step. The texture is PNG-encoded lazily, once, and the
 * bytes are reused by the gallery save and both posts. Cleanup destroys the texture when the
 * window closes, so the panel owns the texture it is given. Separately, FadeToWhite and
 * FadeFromWhite start a flash that Update advances each frame in real time. Enabling the object
 * registers it as a minigame pauser and disabling removes it, so opening and closing pair those
 * calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public class ShareScreenshotUI : MonoBehaviour
{
	/// <summary>
	/// Steps of the share flow; ChangeState reacts only to a change, and kTwitter, kFacebook and
	/// kSaveSucceeded immediately pass on to another state.
	/// </summary>
	private enum ShareState
	{
		kChoosing,
		kTwitter,
		kFacebook,
		kSaving,
		kSending,
		kSucceeded,
		kFailed,
		kSaveFailed,
		kWriting,
		kSaveSucceeded
	}

	public float FadeToWhiteTime = 0.25f;

	/// <summary>
	/// Real-time start of the current fade, or -1 when no fade is running; IsDoneFading tests this.
	/// </summary>
	private float _fadeStart = -1f;

	/// <summary>
	/// Fade direction: above 0.5 fades toward white, otherwise away from it.
	/// </summary>
	private float _fadeTarget = 1f;

	private ShareState state;

	/// <summary>
	/// Remembers which platform was chosen, so SubmitButtonPressed knows where to post after state
	/// has moved on to kWriting.
	/// </summary>
	private ShareState platformState;

	public UITexture ScreenshotHolder;

	public UIInput TextInputUI;

	public UILabel charactersRemaining;

	public GameObject RootObj;

	[Header("Snap Picture FX")]
	public AudioClip SnapPictureSound;

	public UI2DSprite FadeToWhiteObj;

	public AnimationCurve FadeToWhiteCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

	private Focusable _focusable;

	/// <summary>
	/// Cached PNG encoding of _screenshotTex; null until first needed and reset for each new
	/// screenshot.
	/// </summary>
	private byte[] _pngData;

	private Texture2D _screenshotTex;

	/// <summary>
	/// Count of successful gallery saves, loaded from local save data and used to number saved file
	/// names.
	/// </summary>
	private int numberOfPhotosSaved;

	public DisableButton twitterDisable;

	public DisableButton facebookDisable;

	public DisableButton saveDisable;

	public GameObject submitButton;

	public GameObject submittedCheck;

	public GameObject failedX;

	public GameObject loadingCircle;

	public UIToggle useHashtag;

	public Animator shareAnimator;

	private void Start()
	{
		// With the default linear curve this sets the flash alpha to curve(0) = 0, so the overlay
		// starts invisible.
		_fadeTarget = 1f;
		UpdateFadeToWhite(0f);
		RootObj.SetActive(false);
		_focusable = gameObject.GetComponent<Focusable>();
		numberOfPhotosSaved = SaveData.Instance.GetPrivateData().GetLocalData().GetValue("number_of_photos", 0);
		// The toggle's current value is the default when no preference was saved.
		useHashtag.value = SaveData.Instance.GetPrivateData().GetLocalData().GetValue("use_hashtag", useHashtag.value);
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary["origin_point"] = SceneMgr.Instance.GetCurrentSceneType();
		Analytics.Instance.PostEvent("photo_taken", dictionary);
	}

	private void OnDestroy()
	{
	}

	private void OnImageSaveFailed(string s)
	{
		BeatniksErrorHandler.ReportError(BeatniksErrorCode.Image_SaveFailed, string.Empty);
		ChangeState(ShareState.kSaveFailed);
		ChangeState(ShareState.kChoosing);
	}

	private void OnImageSaveSucceeded()
	{
		HUDMgr.Instance.CreateToast(TextDataMgr.Instance.GetString("toast_camera_roll"), ToastType.kOther, null, false);
		Analytics.Instance.PostEvent("photo_saved", null);
	}

	private void UpdateFadeToWhite(float u)
	{
		Color white = Color.white;
		// When fading back, the curve is read in reverse: u = 0.3 with target 0 evaluates the
		// curve at 0.7.
		float num = ((!(_fadeTarget > 0.5f)) ? (1f - u) : u);
		white.a = FadeToWhiteCurve.Evaluate(num);
		FadeToWhiteObj.color = white;
	}

	public bool IsDoneFading()
	{
		return _fadeStart < 0f;
	}

	public void FadeToWhite()
	{
		EnsureActive();
		if (audio != null && SnapPictureSound != null)
		{
			audio.PlayOneShot(SnapPictureSound);
		}
		// Real time is used, so the flash runs at the same speed even when the time scale is
		// slowed or zero.
		_fadeStart = Time.realtimeSinceStartup;
		_fadeTarget = 1f;
	}

	public void FadeFromWhite()
	{
		_fadeStart = Time.realtimeSinceStartup;
		_fadeTarget = 0f;
	}

	private void Update()
	{
		if (_fadeStart > 0f)
		{
			// Progress from 0 to 1 over FadeToWhiteTime seconds; with 0.25 s, 0.125 s after the
			// start gives 0.5.
			float num = Mathf.Clamp01((Time.realtimeSinceStartup - _fadeStart) / FadeToWhiteTime);
			UpdateFadeToWhite(num);
			// Once full progress is reached, the fade is marked finished and the overlay keeps its
			// last alpha.
			if (Mathf.Approximately(num, 1f))
			{
				_fadeStart = -1f;
			}
		}
	}

	/// <summary>
	/// Takes the preview texture as its own: Cleanup destroys it on close, so the caller must not
	/// use it afterward.
	/// </summary>
	public void ShareScreenshot(Texture2D previewTex)
	{
		OpenWindow();
		twitterDisable.ButtonEnable();
		facebookDisable.ButtonEnable();
		saveDisable.ButtonEnable();
		string text = "tap_here";
		TextInputUI.defaultText = TextDataMgr.Instance.GetString(text);
		TextInputUI.selectAllTextOnFocus = false;
		ScreenshotHolder.mainTexture = previewTex;
		ScreenshotHolder.aspectRatio = (float)previewTex.width / (float)previewTex.height;
		// Fits the preview inside the holder while keeping the texture's aspect. A 400x300 holder
		// with a 1920x1080 texture gives 400x225; with a 1080x1920 texture the fitted height of
		// 711 is too tall, so it becomes 168x300.
		if ((float)(ScreenshotHolder.width * previewTex.height) / (float)previewTex.width <= (float)ScreenshotHolder.height)
		{
			ScreenshotHolder.SetDimensions(ScreenshotHolder.width, (int)((float)(ScreenshotHolder.width * previewTex.height) / (float)previewTex.width));
		}
		else
		{
			ScreenshotHolder.SetDimensions((int)((float)(ScreenshotHolder.height * previewTex.width) / (float)previewTex.height), ScreenshotHolder.height);
		}
		_screenshotTex = previewTex;
		// Clears the old encoding so UpdatePNGData encodes this new texture.
		_pngData = null;
		EventMgr.Instance.ReportGameEvent("took_a_photo");
		SaveData.Instance.GetPrivateData().GetLocalData().SetValue("photo_location", SceneMgr.Instance.currentSceneType);
	}

	private void Cleanup()
	{
		if (_pngData != null)
		{
			_pngData = null;
		}
		if (_screenshotTex != null)
		{
			// Destroys the texture handed in by ShareScreenshot.
			Destroy(_screenshotTex);
		}
		TextInputUI.value = string.Empty;
		// The hashtag preference is persisted each time the window closes.
		SaveData.Instance.GetPrivateData().GetLocalData().SetValue("use_hashtag", useHashtag.value);
	}

	private void OpenWindow()
	{
		EnsureActive();
		RootObj.SetActive(true);
		if (_focusable == null)
		{
			// Re-fetched in case Start has not yet run when the window is first opened.
			_focusable = gameObject.GetComponent<Focusable>();
		}
		FocusMgr.Instance.RegisterFocusable(_focusable);
	}

	private void EnsureActive()
	{
		gameObject.SetActive(true);
	}

	private void CloseWindow()
	{
		FocusMgr.Instance.UnregisterFocusable(_focusable);
		Cleanup();
		RootObj.SetActive(false);
		// Deactivating the object also triggers OnDisable, which removes this panel as a minigame
		// pauser.
		gameObject.SetActive(false);
	}

	/// <summary>
	/// If a platform view is open, the back animation plays first, and closing waits frame by frame
	/// until shareAnimator is disabled; if nothing disables it, the window stays open.
	/// </summary>
	private IEnumerator CloseWindowCoroutine()
	{
		if (state != ShareState.kChoosing)
		{
			ChangeState(ShareState.kChoosing);
			while (shareAnimator.enabled)
			{
				yield return new WaitForEndOfFrame();
			}
		}
		CloseWindow();
	}

	public void CancelButtonPressed()
	{
		StartCoroutine(CloseWindowCoroutine());
	}

	private void ChangeState(ShareState state)
	{
		// Re-entering the current state does nothing, so repeated button presses do not restart
		// animations.
		if (this.state != state)
		{
			ShareState shareState = this.state;
			this.state = state;
			switch (state)
			{
			case ShareState.kChoosing:
				// Coming from kSaveSucceeded skips the back animation and leaves the buttons as
				// they are.
				if (shareState != ShareState.kSaveSucceeded)
				{
					shareAnimator.enabled = true;
					shareAnimator.Play("photoshare_back_button");
					submitButton.SetActive(false);
					submittedCheck.SetActive(false);
					failedX.SetActive(false);
					loadingCircle.SetActive(false);
				}
				break;
			case ShareState.kTwitter:
				shareAnimator.enabled = true;
				shareAnimator.Play("photoshare_twitter_select");
				// The nested call leaves state as kWriting, so after a platform pick the panel
				// sits in kWriting with platformState recording the choice.
				ChangeState(ShareState.kWriting);
				platformState = ShareState.kTwitter;
				break;
			case ShareState.kFacebook:
				shareAnimator.enabled = true;
				shareAnimator.Play("photoshare_facebook_select");
				ChangeState(ShareState.kWriting);
				platformState = ShareState.kFacebook;
				break;
			case ShareState.kWriting:
				submitButton.SetActive(true);
				submittedCheck.SetActive(false);
				failedX.SetActive(false);
				loadingCircle.SetActive(false);
				break;
			case ShareState.kSaving:
				saveDisable.ButtonDisable();
				break;
			case ShareState.kSaveFailed:
				saveDisable.ButtonEnable();
				break;
			case ShareState.kSaveSucceeded:
				ChangeState(ShareState.kChoosing);
				break;
			case ShareState.kSending:
				submitButton.SetActive(false);
				submittedCheck.SetActive(false);
				failedX.SetActive(false);
				loadingCircle.SetActive(true);
				break;
			case ShareState.kSucceeded:
				submitButton.SetActive(false);
				submittedCheck.SetActive(true);
				failedX.SetActive(false);
				loadingCircle.SetActive(false);
				// A success shows the check for one second and then returns to the choice view.
				StartCoroutine(ReturnToStateAfterSeconds(ShareState.kChoosing, 1f));
				break;
			case ShareState.kFailed:
				submitButton.SetActive(false);
				submittedCheck.SetActive(false);
				failedX.SetActive(true);
				loadingCircle.SetActive(false);
				// A failure shows the cross for one second and then returns to kWriting, showing
				// the submit button again so the player can retry.
				StartCoroutine(ReturnToStateAfterSeconds(ShareState.kWriting, 1f));
				break;
			}
		}
	}

	private IEnumerator ReturnToStateAfterSeconds(ShareState s, float t)
	{
		// WaitForSeconds counts scaled time, unlike the fade and the login polling.
		yield return new WaitForSeconds(t);
		ChangeState(s);
	}

	public void TwitterButtonPressed()
	{
		GoToTwitterSubmit();
	}

	private void GoToTwitterSubmit()
	{
		ChangeState(ShareState.kTwitter);
	}

	public void FacebookButtonPressed()
	{
		GoToFacebookSubmit();
	}

	private void GoToFacebookSubmit()
	{
		ChangeState(ShareState.kFacebook);
	}

	public void SaveButtonPressed()
	{
		StartCoroutine(DoCamerarollSave());
	}

	public void BackButtonPressed()
	{
		ChangeState(ShareState.kChoosing);
	}

	public void SubmitButtonPressed()
	{
		// If no platform has been chosen, platformState is still its default kChoosing and nothing
		// is sent.
		if (platformState == ShareState.kFacebook)
		{
			StartCoroutine(DoFacebookSubmit());
		}
		else if (platformState == ShareState.kTwitter)
		{
			StartCoroutine(DoTwitterSubmit());
		}
	}

	public void OnMessageTextChanged()
	{
		// Every match of the pattern is removed from the typed text, then the label shows
		// characterLimit minus the remaining length; with a limit of 100 and 40 characters in the
		// field it shows 60.
		Regex regex = new Regex("[\\uFE00-\\uFE0F]|[\\u2000-\\u20FF]|[\\u2A00-\\u2BFF]|[\\u2500-\\u27BF]|[\\uFE00-\\uFE0F]|\\uD83C[\\uDC00-\\uDFFF]|\\uD83D[\\uDE00-\\uDE4F|\\uDE80-\\uDEC0|\\uDE81-\\uDEC5|\\uDC00-\\uDDFF]");
		TextInputUI.value = regex.Replace(TextInputUI.value, string.Empty);
		charactersRemaining.text = (TextInputUI.characterLimit - TextInputUI.value.Length).ToString();
	}

	private string GetMessageText()
	{
		return TextInputUI.value;
	}

	private IEnumerator DoCamerarollSave()
	{
		// Disables the save button while saving.
		ChangeState(ShareState.kSaving);
		UpdatePNGData();
		string empty = string.Empty;
		// The PNG is first written to a fixed file in persistentDataPath, overwritten on each
		// save, and the gallery copy is made from that file.
		empty = Application.persistentDataPath + "/";
		empty += "screencap.png";
		File.WriteAllBytes(empty, _pngData);
		string imagePath = empty;
		string filename = "BeatniksPhoto";
		// The counter is raised before saving so each name is unique: with 4 saves so far, the
		// image is named with 5, and a failed save lowers the counter back to 4.
		int num = numberOfPhotosSaved + 1;
		numberOfPhotosSaved = num;
		string androidSaveData = filename + numberOfPhotosSaved;
		if (!EtceteraAndroid.saveImageToGallery(imagePath, androidSaveData))
		{
			OnImageSaveFailed(string.Empty);
			numberOfPhotosSaved--;
		}
		else
		{
			HUDMgr.Instance.CreateToast(TextDataMgr.Instance.GetString("toast_camera_roll"), ToastType.kOther, null, false);
			Analytics.Instance.PostEvent("photo_saved", null);
		}
		// Stored after both outcomes, so the count survives restarts.
		SaveData.Instance.GetPrivateData().GetLocalData().SetValue("number_of_photos", numberOfPhotosSaved);
		Debug.Log("saved photo # " + numberOfPhotosSaved);
		// All the work above runs in the first frame; the yield only makes this a coroutine.
		yield return null;
	}

	private IEnumerator DoTwitterSubmit()
	{
		ChangeState(ShareState.kSending);
		UpdatePNGData();
		BeatniksTwitterMgr.Instance.EnsureLoggedIn();
		// Polls every 0.1 unscaled seconds until the login request finishes.
		while (BeatniksTwitterMgr.Instance.GetRequestState() == BeatniksTwitterMgr.RequestState.RequestInProgress)
		{
			yield return StartCoroutine(Utl.WaitForUnscaledSeconds(0.1f));
		}
		if (BeatniksTwitterMgr.Instance.GetRequestState() != BeatniksTwitterMgr.RequestState.Error)
		{
			string empty = string.Empty;
			empty = Application.persistentDataPath + "/";
			empty += "screencap.png";
			// Posting goes through a file written to the same path the gallery save uses.
			File.WriteAllBytes(empty, _pngData);
			// The hashtag is appended, with a leading space, only when useHashtag is on.
			BeatniksTwitterMgr.Instance.PostImage(GetMessageText() + ((!useHashtag.value) ? string.Empty : " #BeatNiks"), empty);
			twitterDisable.ButtonDisable();
			// When already logged in, a later login success triggers TwitterRelogin, which drops
			// both callbacks and runs the whole submit again.
			if (BeatniksTwitterMgr.Instance.IsLoggedIn())
			{
				BeatniksTwitterMgr.Instance.AddOnLoginSuccessCallback(TwitterRelogin);
			}
			BeatniksTwitterMgr.Instance.AddOnPostSuccessCallback(TwitterPostSucceeded);
		}
	}

	/// <summary>
	/// Removes both callbacks before restarting, so DoTwitterSubmit does not register them a second
	/// time.
	/// </summary>
	public void TwitterRelogin(string message)
	{
		BeatniksTwitterMgr.Instance.RemoveOnLoginSuccessCallback(TwitterRelogin);
		BeatniksTwitterMgr.Instance.RemoveOnPostSuccessCallback(TwitterPostSucceeded);
		StartCoroutine(DoTwitterSubmit());
	}

	/// <summary>
	/// Called on a successful post; unregistering here keeps a later post from firing this again.
	/// </summary>
	public void TwitterPostSucceeded(object message)
	{
		ChangeState(ShareState.kSucceeded);
		BeatniksTwitterMgr.Instance.RemoveOnLoginSuccessCallback(TwitterRelogin);
		BeatniksTwitterMgr.Instance.RemoveOnPostSuccessCallback(TwitterPostSucceeded);
	}

	/// <summary>
	/// Re-enables the Twitter button that DoTwitterSubmit disabled, so the player can retry after
	/// the failure view.
	/// </summary>
	public void TwitterSubmitFailed()
	{
		ChangeState(ShareState.kFailed);
		twitterDisable.ButtonEnable();
	}

	private IEnumerator DoFacebookSubmit()
	{
		ChangeState(ShareState.kSending);
		UpdatePNGData();
		BeatniksFacebookMgr.Instance.EnsureLoggedIn(true);
		while (BeatniksFacebookMgr.Instance.GetRequestState() == BeatniksFacebookMgr.RequestState.RequestInProgress)
		{
			yield return StartCoroutine(Utl.WaitForUnscaledSeconds(0.1f));
		}
		// Unlike the Twitter path, a login error here moves straight to kFailed.
		if (BeatniksFacebookMgr.Instance.GetRequestState() == BeatniksFacebookMgr.RequestState.Error)
		{
			ChangeState(ShareState.kFailed);
		}
		else
		{
			// The bytes are sent directly, with no file and no hashtag.
			BeatniksFacebookMgr.Instance.PostImage(_pngData, GetMessageText());
			facebookDisable.ButtonDisable();
		}
	}

	public void FacebookSubmitFailed()
	{
		facebookDisable.ButtonEnable();
		ChangeState(ShareState.kFailed);
	}

	public void FacebookSubmitSucceeded()
	{
		ChangeState(ShareState.kSucceeded);
		HUDMgr.Instance.CreateToast(TextDataMgr.Instance.GetString("toast_facebook_post"), ToastType.kOther, null, false);
	}

	/// <summary>
	/// Encodes at most once per screenshot; later saves and posts reuse the bytes.
	/// </summary>
	private void UpdatePNGData()
	{
		if (_pngData == null)
		{
			_pngData = _screenshotTex.EncodeToPNG();
		}
	}

	private void OnEnable()
	{
		// Paired with OnDisable, so the pauser stays registered only while the panel object is
		// active.
		TimeMgr.Instance.AddMinigamePauser(this);
	}

	private void OnDisable()
	{
		TimeMgr.Instance.RemoveMinigamePauser(this);
	}
}
