/*
 * Connects the game to Google Play Games for sign-in, leaderboard score submission and achievement
 * unlocks, and re-raises the plugin's GPGManager callbacks as its own events. Start subscribes to
 * those callbacks and then does one of two things: on the first start in the process it begins
 * authentication unless the player opted out, and on later instances it reads the current sign-in
 * state instead. The loggedIn and hasFailedLogin fields are driven by the callbacks, and
 * hasFailedLogin stops EnsureLoggedIn from retrying unless forced. When a different player signs
 * in, the game reloads through ResetGameCoroutine.
 */
using UnityEngine;
using System;

public class GameServicesMgr : MonoBehaviour {

	[System.Serializable]
	public class LeaderboardEntry {

		public string BeatniksID;

		[Space(10f)]
		public string GooglePlayID;
		public string GameCenterID;

	}

	/// <summary>
	/// Static, so it outlives scene reloads and new instances; only the first Start in the process
	/// can trigger automatic authentication.
	/// </summary>
	private static bool hasStarted = false;

	public event DefaultHandler OnLoggedIn;
	public event DefaultHandler OnLoggedOut;
	public event DefaultHandler OnLogInFailed;

	public event Action<string> OnAchievementSucceeded;
	public event Action<string> OnAchievementFailed;

	public static GameServicesMgr Instance { get; private set; }
	private bool loggedIn;
	/// <summary>
	/// Set after a failed authentication or a sign-out, and cleared by a successful one; while set,
	/// EnsureLoggedIn(false) does nothing.
	/// </summary>
	private bool hasFailedLogin;

	public LeaderboardEntry[] Leaderboards;

	/// <summary>
	/// Player id of the previous successful sign-in, compared in authenticationSucceededEvent to
	/// detect an account switch.
	/// </summary>
	private string lastPlayerId;
	/// <summary>
	/// Holds the first player id seen by this instance; later sign-ins never overwrite it.
	/// </summary>
	private string saveDataPlayerId;

	private bool resetting;

	void Awake() {

		Instance = this;

	}

	void Start() {

		GPGManager.authenticationSucceededEvent += authenticationSucceededEvent;
		GPGManager.authenticationFailedEvent += authenticationFailedEvent;
		GPGManager.userSignedOutEvent += userSignedOutEvent;

		GPGManager.unlockAchievementFailedEvent += unlockAchievementFailedEvent;
		GPGManager.unlockAchievementSucceededEvent += unlockAchievementSucceededEvent;

		GPGManager.submitScoreFailedEvent += OnLeaderboardSubmissionFailedAndroid;

		// A later instance does not authenticate again; it copies the plugin's current state, so a
		// signed-out player is treated as a failed login.
		if(!hasStarted) {

			if(!IsAutoLogInDisabled()) {

				PlayGameServices.authenticate();

			}

		} else if(PlayGameServices.isSignedIn()) {

			lastPlayerId = PlayGameServices.getLocalPlayerInfo().playerId;
			hasFailedLogin = false;
			loggedIn = true;

		} else {

			hasFailedLogin = true;

		}

		hasStarted = true;

	}

	void OnDestroy() {

		GPGManager.authenticationSucceededEvent -= authenticationSucceededEvent;
		GPGManager.authenticationFailedEvent -= authenticationFailedEvent;
		GPGManager.userSignedOutEvent -= userSignedOutEvent;

		GPGManager.unlockAchievementFailedEvent -= unlockAchievementFailedEvent;
		GPGManager.unlockAchievementSucceededEvent -= unlockAchievementSucceededEvent;

		GPGManager.submitScoreFailedEvent -= OnLeaderboardSubmissionFailedAndroid;

		if(Instance == this) {

			Instance = null;

		}

	}

	public void SubmitLeaderboardScore(string beatniksLeaderboardID, int score) {

		EnsureLoggedIn(false);

		if(!IsLoggedIn()) {

			BeatniksDebugMgr.LogWarning("Can't submit score " + score + " to leaderboard '" + beatniksLeaderboardID + "' because not logged in!"); //This warning is expected if the user disables leaderboards, so don't popup an error.
			return;

		}
		
		LeaderboardEntry entry = null;

		for(int i = 0; i < Leaderboards.Length; ++i) {

			LeaderboardEntry curEntry = Leaderboards[i];

			if(curEntry.BeatniksID.Equals(beatniksLeaderboardID)) {

				entry = curEntry;

				break;

			}

		}

		if(entry != null) {

			// Only a score above the locally stored value for the same ID is sent, with 0 when
			// nothing is stored: stored 120 and score 100 sends nothing, stored 120 and score 150
			// sends 150.
			int highscore = SaveData.Instance.GetPrivateData().GetLocalData().GetValue(beatniksLeaderboardID, 0);

			if(score > highscore) {

				BeatniksDebugMgr.Log("Submitting high score " + score + " for leaderboard '" + beatniksLeaderboardID + "'");

				PlayGameServices.submitScore(entry.GooglePlayID, score, string.Empty);

			}

		} else {

			BeatniksDebugMgr.LogError("Can't submit score for leaderboard ID '" + beatniksLeaderboardID + "' because it hasn't been configured in the GameServicesMgr");

		}

	}

	public void OpenLeaderboard(string beatniksLeaderboardID) {

		EnsureLoggedIn(false);

		if(!IsLoggedIn()) {

			BeatniksDebugMgr.LogWarning("Can't open leaderboard '" + beatniksLeaderboardID + "' because not logged in!");
            // Unlike a score submission, a failed attempt to open a leaderboard is reported as an
            // error.
            BeatniksErrorHandler.ReportError(BeatniksErrorCode.GameServices_LoginFailureAndroid);
			return;

		}

		LeaderboardEntry entry = null;

		for(int i = 0; i < Leaderboards.Length; ++i) {

			LeaderboardEntry curEntry = Leaderboards[i];

			if(curEntry.BeatniksID.Equals(beatniksLeaderboardID)) {

				entry = curEntry;

				break;

			}

		}

		if(entry != null) {

			PlayGameServices.showLeaderboard(entry.GooglePlayID);

		} else {

			BeatniksDebugMgr.LogError("Can't show leaderboard for leaderboard ID '" + beatniksLeaderboardID + "' because it hasn't been configured in the GameServicesMgr");

		}

	}

	public bool IsAutoLogInDisabled() {

		return PlayerPrefs.GetInt("game_services_disabled", 0) != 0;

	}
	private void SetAutoLogInDisabled(bool b) {

		PlayerPrefs.SetInt("game_services_disabled", b ? 1 : 0);

	}

	/// <summary>
	/// Clears the opt-out flag even when already signed in; force retries after an earlier failure.
	/// The outcome arrives later through the GPGManager callbacks.
	/// </summary>
	public void EnsureLoggedIn(bool force = false) {

		if(hasFailedLogin && !force) return;

		SetAutoLogInDisabled(false);

		if(IsLoggedIn()) return;
			
		PlayGameServices.authenticate();

	}

	public void LogOut() {

		if(IsLoggedIn()) {

			SetAutoLogInDisabled(true);
			PlayGameServices.signOut();
			// Calls the sign-out handler directly so the state and listeners update at once, and
			// the opt-out flag keeps the next first Start from authenticating automatically.
			userSignedOutEvent();

		}

	}

	private void OnLeaderboardSubmissionFailedAndroid(string leaderboardID, string error) {

		BeatniksErrorHandler.ReportError(BeatniksErrorCode.Leaderboards_SubmissionFailed, "Leaderboard with ID '" + leaderboardID + "' failed to submit: " + error);

	}

	void userSignedOutEvent() {

		loggedIn = false;

		if(OnLoggedOut != null) {

			OnLoggedOut(this, null);

		}

		// Marking the sign-out as a failure keeps SubmitLeaderboardScore and OpenLeaderboard from
		// signing the player back in on their own.
		hasFailedLogin = true;

		if(DingoMgr.Instance.IsAuthenticated()) {

			DingoMgr.Instance.InvalidateSession();

		}

	}

	void authenticationFailedEvent(string obj) {
        
        BeatniksErrorHandler.ReportError(BeatniksErrorCode.GameServices_LoginFailureAndroid);

		loggedIn = false;
		hasFailedLogin = true;

		if(OnLogInFailed != null) {

			OnLogInFailed(this, null);

		}

	}

	void authenticationSucceededEvent(string obj) {

		string id = PlayGameServices.getLocalPlayerInfo().playerId;
		Bugsnag.AddToTab("user", "name", id);
		Bugsnag.AddToTab("user", "displayName", PlayGameServices.getLocalPlayerInfo().name);
		hasFailedLogin = false;

		Analytics.Instance.PostEvent("google_play_login");

		loggedIn = true;

		if(OnLoggedIn != null) {

			OnLoggedIn(this, null);

		}

		// lastPlayerId is null on the first sign-in, so only a switch between two known accounts
		// resets the game.
		if(lastPlayerId != null && id != lastPlayerId) {

			Debug.Log("Accounts changed, restarting game");

			ResetGame();

		} else if(SceneMgr.Instance.GetCurrentSceneType() != "title") {
            //On the title screen we'll make a call to the Beatniks server and that has a flag to force re-authentication.
            //If another authentication request and another Beatniks server call is made now it messes up the dingo flag from the title screen,
            //so only authenticate here when not on the title screen.

            DingoMgr.Instance.Authenticate();

		}

		// Only the first id is kept, so GetSaveDataPlayerId keeps returning the account the
		// session started with, even after an account switch.
		if(saveDataPlayerId == null) {

			saveDataPlayerId = id;

		}

		lastPlayerId = id;

	}

	public string GetSaveDataPlayerId() {

		return saveDataPlayerId;

	}

	void unlockAchievementSucceededEvent(string achievementId, bool isNew) {

		if(OnAchievementSucceeded != null) {

			// The platform achievement id is mapped back to the game's name before listeners see
			// it.
			OnAchievementSucceeded(AchievementMgr.Instance.IdToAchievement(achievementId));

		}

	}

	void unlockAchievementFailedEvent(string achievementId, string error) {

		BeatniksDebugMgr.LogWarning("Unlocking achievement " + achievementId + " failed: " + error);

		if(OnAchievementFailed != null) {

			OnAchievementFailed(AchievementMgr.Instance.IdToAchievement(achievementId));

		}

	}

	public bool IsLoggedIn() {

		// The local copy hides the field; the cached flag must agree with the plugin's live state.
		// If the plugin throws, the exception is logged and the cached flag is returned alone.
		bool loggedIn = this.loggedIn;

		try {

			loggedIn &= PlayGameServices.isSignedIn();

		} catch(Exception ex) {

			Debug.LogException(ex);

		}

		return loggedIn;

	}

	public bool HasFailedLogin() {

		return hasFailedLogin;

	}

	public void EarnAchievement(string name) {

		string id = AchievementMgr.Instance.AchievementToId(name);
		
		PlayGameServices.unlockAchievement(id, true);

	}

	void ResetGame() {

		// No reset happens on the title screen or when no scene type is known yet.
		if(SceneMgr.Instance && SceneMgr.Instance.currentSceneType != null && SceneMgr.Instance.currentSceneType != "title") {

			StartCoroutine(ResetGameCoroutine());

		}

	}

	System.Collections.IEnumerator ResetGameCoroutine() {

		resetting = true;

		//If the wrong account was signed-in, then a popup may be displayed, wait for it to finish before closing
		while(ChartboostSDK.Chartboost.isImpressionVisible()) {

			yield return null;

		}

		// Runs SaveData's OnApplicationQuit handler, only once its data has loaded, before the
		// "main" level is reloaded.
		if(SaveData.Instance.hasLoaded) {

			SaveData.Instance.gameObject.SendMessage("OnApplicationQuit");

		}

		Application.LoadLevel("main");

	}

	/// <summary>
	/// resetting is never cleared on this instance, so this stays true until the object is
	/// destroyed.
	/// </summary>
	public bool IsResetting() {

		return resetting;

	}

}
