/*
 * Runs the post-minigame results screen. It shows score and rewards, submits the score, and after
 * about one real second pays out currency, XP and pet-care changes. SetMinigame and SetValues must
 * be called before Start runs, because Start reads both. payoutComplete stays false while a payout
 * is running and gates Exit and Reset, so neither can cut it short. When the daily XP allowance is
 * spent, a rewarded ad can grant the XP later through AdButtonPressed, Instance_OnGiveAdReward and
 * PayoutXP.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MinigameResultsUI : MonoBehaviour {
	public UILabel[] currencyText;
	public UILabel[] xpText;
	public UILabel[] highScoreText;
	public UILabel[] scoreText;

	public UI2DSprite currencyIconGainLayout;
	public UI2DSprite currencyIconNoGainLayout;

	/// <summary>
	/// Indexed by pip count minus one, as ActivateXPLayout reads it. poofBlob marks the position
	/// whose blob plays the poof animation.
	/// </summary>
	public XPBlobGroup[] xpSources;
	private bool payoutComplete;

	[System.Serializable]
	public class XPBlobGroup {
		public Transform[] blobs;
		public Transform poofBlob;
	}

	private Minigame minigame;

	private int currency;
	private int xp;
	private float happiness;
	private float cleanliness;
	private float fullness;
	private int highScore;
	private int score;

	public GameObject exitButton;
	public GameObject replayButton;
	public GameObject eventBlinger;
	public GameObject gainXPLayout;
	public GameObject noGainXPLayout;
	public GameObject xpBlobPrefab;
	public GameObject adButton;

	/// <summary>
	/// XP held back for the ad reward. It is set only when the ad button is shown.
	/// </summary>
	private int possibleXP;

	private IEnumerator Start() {
		SaveData.Instance.GetPrivateData().GetLocalData().SetValue("results_open", true);
		minigame.SetMinigameResultsOpen(true);

		// Multipliers are applied before display, and the int cast truncates: 15 currency at 1.5
		// shows and pays 22.
		int multipliedCurrency = (int)(currency * minigame.GetTotalCurrencyMultiplier());
		int multipliedXP = (int)(xp * minigame.GetTotalXPMultiplier());

		foreach (UILabel l in currencyText) {
			l.text = "+" + multipliedCurrency;
		}
		foreach (UILabel l in xpText) {
			l.text = "+" + multipliedXP;
		}
		foreach (UILabel l in scoreText) {
			l.text = "" + score;
		}

		minigame.SubmitLeaderboardScore(score);

		foreach (UILabel l in highScoreText) {
			l.text = "" + highScore;
		}

		payoutComplete = false;

		// Turn off the exit/replay buttons to prevent destruction
		exitButton.SetActive(false);
		replayButton.SetActive(false);

		TimedEvent tEvent = TimedEventMgr.Instance.GetActiveEventForMinigame(minigame.dtaTag);

		//show event blinger
		eventBlinger.SetActive(tEvent != null && tEvent.GetEventType() == TimedEventType.kLeaderboardRush);

		int numPlaysPerDay;
		int numPlaysToday;
		// giveXP reflects the count before this play. The count is then advanced for this play and
		// capped at the daily limit. With 3 per day and 1 used, a play with XP makes it 2 and
		// spends a blob. With 3 already used, it stays 3 and no blob is spent.
		bool giveXP = minigame.HasRemainingDailyXP(out numPlaysPerDay, out numPlaysToday);
		bool hasAd = BeatniksChartboostMgr.Instance.HasAdsToDisplay();
		// The XP layout shows when XP is paid now or could be earned by watching an ad.
		bool mightGiveXp = giveXP || (hasAd && multipliedXP > 0);
		bool spendXPBlob = false;
		if (multipliedXP > 0) {
			spendXPBlob = true;
			numPlaysToday++;
		}
		if (numPlaysToday > numPlaysPerDay) {
			numPlaysToday = numPlaysPerDay;
			spendXPBlob = false;
		}
		minigame.UpdateDailyPlays(numPlaysToday);

		gainXPLayout.SetActive(mightGiveXp);
		noGainXPLayout.SetActive(!mightGiveXp);

		Animator xpAnimator = null;

		// With 3 per day and 2 used, 1 remains. With a blob spent, 2 pips are drawn and the poof
		// leaves 1.
		int numRemainingPlays = numPlaysPerDay - numPlaysToday;
		if (spendXPBlob) {
			numRemainingPlays++; // Add one onto the number of shown XP pips for the blob that will be removed by the animation
		}

		if (giveXP) {
			adButton.SetActive(false);
			xpAnimator = ActivateXPLayout(numRemainingPlays);
			if (spendXPBlob) {
				xpAnimator.Play("mg_result_xp_poof");
			}

		} else if (hasAd && multipliedXP > 0) {
			adButton.SetActive(true);
			possibleXP = multipliedXP;
		} else {
			adButton.SetActive(false);
		}

		// manually wait to make it play in the right order
		float t = 0f;
		// Unscaled time keeps this near one real second even when the time scale is lowered or
		// zero.
		while (t < 1f) {
			t += Time.unscaledDeltaTime;
			yield return 0;
		}

		if (giveXP) {
			HUDMgr.Instance.GiveBeatnickels(multipliedCurrency, currencyIconGainLayout.transform.position, true);
		} else {
			HUDMgr.Instance.GiveBeatnickels(multipliedCurrency, currencyIconNoGainLayout.transform.position, true);
		}
		// Dirty hack : This will get the xp icon in the middle of the number pips animation
		if (giveXP) {
			HUDMgr.Instance.GiveXP(multipliedXP, xpAnimator.transform.position, true);
		}

		// Happiness is applied in full. Cleanliness and fullness are scaled by the buff multiplier
		// and skipped when it is zero or less.
		PetcareMgr.Instance.ModifyActiveBeatnikHappiness(happiness);
		float drainMultiplier = PetcareMgr.Instance.GetBuffMultiplier();
		if (drainMultiplier > 0f) {
			PetcareMgr.Instance.ModifyActiveBeatnikCleanliness(cleanliness * drainMultiplier);
			PetcareMgr.Instance.ModifyActiveBeatnikFullness(fullness * drainMultiplier);
		}

		exitButton.SetActive(true);
		replayButton.SetActive(true);
		// Replay stays visible but disabled while pet care blocks minigames.
		if (!PetcareMgr.Instance.CanPlayMinigames()) {
			replayButton.GetComponent<DisableButton>().ButtonDisable();
		}

		payoutComplete = true;
	}

	public void AdButtonPressed() {
		// Removing before adding keeps at most one subscription, however often the button is
		// pressed.
		BeatniksChartboostMgr.Instance.OnGiveAdReward -= Instance_OnGiveAdReward;
		BeatniksChartboostMgr.Instance.OnGiveAdReward += Instance_OnGiveAdReward;
		BeatniksChartboostMgr.Instance.ShowVideoInterstitial();
	}

	private void Instance_OnGiveAdReward(int obj) {
		payoutComplete = false;
		// Unsubscribes so one ad grants once. The cleared flag makes Exit and Reset wait for
		// PayoutXP.
		BeatniksChartboostMgr.Instance.OnGiveAdReward -= Instance_OnGiveAdReward;
		adButton.SetActive(false);
		StartCoroutine(PayoutXP());
	}

	private IEnumerator PayoutXP() {
		// Waits for the ad impression to close so the XP animation plays on screen.
		while (BeatniksChartboostMgr.Instance.IsImpressionVisible()) {
			yield return null;
		}

		Animator xpAnimator = ActivateXPLayout(1);
		xpAnimator.Play("mg_result_xp_poof");

		// manually wait to make it play in the right order
		float t = 0f;
		while (t < 1f) {
			t += Time.unscaledDeltaTime;
			yield return 0;
		}

		HUDMgr.Instance.GiveXP(possibleXP, xpAnimator.transform.position, true);
		payoutComplete = true;
	}

	/// <summary>
	/// Clamps count to 1..xpSources.Length and uses group count-1. It instantiates a blob under
	/// each position of that group and returns the Animator of the blob under poofBlob.
	/// </summary>
	private Animator ActivateXPLayout(int count) {
		GameObject poofBlob = null;
		count = Mathf.Clamp(count, 1, xpSources.Length);
		XPBlobGroup group = xpSources[count - 1];
		foreach (Transform blobPos in group.blobs) {
			GameObject blob = Instantiate(xpBlobPrefab) as GameObject;
			blob.transform.parent = blobPos;
			blob.transform.localScale = Vector3.one;
			blob.transform.localPosition = Vector3.zero;
			blob.transform.localRotation = Quaternion.identity;
			if (blobPos == group.poofBlob) {
				poofBlob = blob;
			}
		}

		return poofBlob.GetComponent<Animator>();
	}

	public bool GetPayoutComplete() {
		return payoutComplete;
	}

	public void SetMinigame(Minigame m) {
		minigame = m;
	}

	public void SetValues(int currency, int xp, float happiness, float cleanliness, float fullness,
			int highScore, int score, string leaderboardName) {
		this.currency = currency;
		this.xp = xp;
		this.happiness = happiness;
		this.cleanliness = cleanliness;
		this.fullness = fullness;
		this.highScore = highScore;
		this.score = score;
	}

	public void Exit() {
		if (!payoutComplete) {
			return;
		}

		SaveData.Instance.GetPrivateData().GetLocalData().SetValue("results_open", false);
		minigame.ResultsScreenDone(true);
		HUDMgr.Instance.ResetXpAndCurrencyDepth();
		HUDMgr.Instance.ResetPetcareDepth();
	}

	public void Reset() {
		if (!payoutComplete) {
			return;
		}

		// While pet care blocks minigames, a lockout dialog appears and the results screen stays
		// open.
		if (!PetcareMgr.Instance.CanPlayMinigames()) {
			GameObject dialog = HUDMgr.Instance.CreateGenericDialog(HUDMgr.Instance.GetNegativeDialogPrefab(false));
			GenericDialogUI uiScript = dialog.GetComponent<GenericDialogUI>();
			uiScript.SetTitleToken("petcare_lockout_minigame_title");
			uiScript.SetDescriptionToken("petcare_lockout_minigame_desc");
			return;
		}

		// Replay path: closes results with ResultsScreenDone(false), hides meters and currency,
		// and restores the minigame HUD if it is unlocked.
		SaveData.Instance.GetPrivateData().GetLocalData().SetValue("results_open", false);
		minigame.ResultsScreenDone(false);

		HUDMgr.Instance.xpMeter.SetForceUnavailable(true);
		HUDMgr.Instance.happinessMeter.SetForceUnavailable(true);
		HUDMgr.Instance.fullnessMeter.SetForceUnavailable(true);
		HUDMgr.Instance.cleanlinessMeter.SetForceUnavailable(true);
		HUDMgr.Instance.currencyParent.SetActive(false);
		HUDMgr.Instance.ResetXpAndCurrencyDepth();
		HUDMgr.Instance.ResetPetcareDepth();

		if (HUDMgr.Instance.minigameHUD.IsUnlocked()) {
			HUDMgr.Instance.minigameHUD.gameObject.SetActive(true);
		}
	}

	private void OnDestroy() {
		// These checks cover managers already destroyed during teardown.
		if (SaveData.Instance) {
			SaveData.Instance.GetPrivateData().GetLocalData().SetValue("results_open", false);
		}
		if (BeatniksChartboostMgr.Instance) {
			BeatniksChartboostMgr.Instance.OnGiveAdReward -= Instance_OnGiveAdReward;
		}
	}

	public void OpenLeaderboard() {
		HUDMgr.Instance.OpenLeaderboards(Minigame.GetTitleToken(minigame.dtaTag), minigame.dtaTag);
	}
}
