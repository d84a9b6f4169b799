/*
 * Keeps the game's notion of UTC time and its countdown timers in step across sessions and app
 * pauses. After save data loads, and again on each resume from pause, it syncs with the device
 * clock, works out the seconds spent away, ticks every saved countdown timer by that amount and
 * raises events. From then on it ticks the timers each frame by unscaled time. It also keeps a
 * consecutive-days counter in the save, and drives Time.timeScale through a set of pausing
 * components, joining that set itself when a minigame pause meets a scene that should pause.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class TimeMgr : MonoBehaviour {
	public delegate void TimeElapsedHandler(object sender, long secondsElapsed);
	public delegate void TimerCompleteHandler(object sender, string timer);
	public delegate void TimerStartedHandler(object sender, string timer);
	/// <summary>
	/// timeActive receives the timer's remaining seconds read just before the away-time tick.
	/// </summary>
	public delegate void TimerCompleteWhileAwayHandler(object sender, string timer, float timeActive);

	public event TimeElapsedHandler OnTimeElapsed;

	public event TimerCompleteHandler OnCountdownTimerStarted;
	public event TimerCompleteHandler OnCountdownTimerComplete;
	public event TimerCompleteWhileAwayHandler OnCountdownTimerCompleteWhileAway;

	public event DefaultHandler OnMinigamePaused;
	public event DefaultHandler OnMinigameUnpaused;

	// Used to query and calculate UTC timestamps in seconds
	static DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	// Last synced times, used to derive the current UTC time
	DateTime lastUtcTimeSync;
	/// <summary>
	/// Value of Time.realtimeSinceStartup at the last sync. Update adds the real time passed since
	/// then to lastUtcTimeSync, so the clock advances even while timeScale is 0 and ignores device
	/// clock changes until the next RefreshTime.
	/// </summary>
	float lastUnityTimeSync;
	DateTime currentUtcTime;

	/// <summary>
	/// Seconds away as last reported, never below 0, and reset to 0 when the app pauses.
	/// </summary>
	public long timeElapsedWhileAway;
	/// <summary>
	/// False before the first away time is applied and from pause until resume, so Update only
	/// ticks timers once the away span has been counted.
	/// </summary>
	public bool hasSetTimeAway;
	/// <summary>
	/// Filled during the away tick with the keys of timers that finished while away; a new list is
	/// made on each resume and the field is set to null on pause.
	/// </summary>
	public List<string> timersCompletedWhileAway;

	// Will be true once the save data has loaded and the time has been synced
	private bool started = false;

	private void Awake ()
	{
		// Set in Awake so other components can reach Instance from their Start.
		Instance = this;
	}

	private void Start()
	{
		SaveData.Instance.OnDataPresave += Instance_OnLocalDataPreSave;
		SaveData.Instance.OnDataLoaded += Instance_OnLocalDataPostLoad;
		SceneMgr.Instance.OnSceneSwitched += Instance_OnSceneSwitched;

		// If the save loaded before this Start ran, OnDataLoaded has already fired, so the handler
		// is called directly.
		if (SaveData.Instance.hasLoaded) {
			Instance_OnLocalDataPostLoad (null, null);
		}
	}

	private void OnDestroy()
	{
		// Restores the time scale in case pausers left it at 0.
		Time.timeScale = 1;

		// Clears the singleton only if it still points to this object, so a newer instance is left
		// in place.
		if (Instance == this) {
			Instance = null;
		}
		if (SaveData.Instance) {
			SaveData.Instance.OnDataPresave -= Instance_OnLocalDataPreSave;
			SaveData.Instance.OnDataLoaded -= Instance_OnLocalDataPostLoad;
		}
		if (SceneMgr.Instance) {
			SceneMgr.Instance.OnSceneSwitched -= Instance_OnSceneSwitched;
		}
	}

	void Instance_OnSceneSwitched (object sender, EventArgs e)
	{
		RefreshMinigamePauseState ();
	}

	void Instance_OnLocalDataPreSave (object sender, EventArgs data) {
		// Both values are read back on the next load to measure time away and the day change.
		SaveData.Instance.GetPrivateData().GetLocalData().SetLastAppTime(GetUtcSeconds());
		SaveData.Instance.GetPrivateData().GetLocalData().SetLastDayIndex(GetCurrentDayIndex());
	}

	public int GetCurrentDayOfMonthIndex()
	{
		return DateTime.Now.Day;
	}

	public int GetCurrentMonthIndex() {
		return DateTime.Now.Month;
	}

	public int GetCurrentDayIndex() {
		DateTime now = DateTime.Now;
		return GetDayIndex(now);
	}

	/// <summary>
	/// Counts whole days from 1 January 1970 by adding 365 or 366 for each full year before
	/// dt.Year, then the zero-based day of the year. Example: 2 January 1971 gives 365 for 1970
	/// plus 1, so 366. Callers pass local time, so the index rolls over at local midnight, unlike
	/// the UTC timestamps.
	/// </summary>
	private int GetDayIndex(DateTime dt) {
		int year = dt.Year;
		int day = dt.DayOfYear - 1;
		int count = 0;

		for (int i = 1970; i < year; i++) {
			if (DateTime.IsLeapYear(i)) {
				count += 366;
			} else {
				count += 365;		
			}
		}

		count += day;

		return count;
	}

	void Instance_OnLocalDataPostLoad (object sender, EventArgs data) {

		// Syncs first so GetUtcSeconds reflects the device clock before the stored time is
		// compared.
		RefreshTime ();
		started = true;
		
		long lastUtcTimeStamp = SaveData.Instance.GetPrivateData().GetLocalData().GetLastAppTime();

		BeatniksDebugMgr.Log("Current time: " +  GetTimeFromSeconds(GetUtcSeconds()));
		BeatniksDebugMgr.Log("Last time: " + GetTimeFromSeconds(lastUtcTimeStamp));
		
		// A save with no stored time (0) gives zero. A device clock set back gives a difference
		// below zero, and SetTimeElapsedWhileAway clamps the reported value to 0.
		SetTimeElapsedWhileAway(lastUtcTimeStamp == 0 ? 0 : GetUtcSeconds() - lastUtcTimeStamp);

	}

	/// <summary>
	/// Derived from currentUtcTime, which only advances in Update, so calls within one frame return
	/// the same value.
	/// </summary>
	public long GetUtcSeconds() {

		return (long) (currentUtcTime - TimeMgr.epoch).TotalSeconds;
	}

	public static TimeMgr Instance { get; private set; }

	void Update() {

		currentUtcTime	= lastUtcTimeSync.AddSeconds(Time.realtimeSinceStartup -
					lastUnityTimeSync);

		if (hasSetTimeAway) {

			// Unscaled delta keeps timers running while AddPauser holds timeScale at 0.
			UpdateTimers(Time.unscaledDeltaTime, false);
		}
	}

	public DateTime GetCurrentUTCDateTime() {
		return currentUtcTime;
	}

	void RefreshTime ()
	{

		lastUtcTimeSync			= DateTime.UtcNow;
		lastUnityTimeSync		= Time.realtimeSinceStartup;
		currentUtcTime			= lastUtcTimeSync;
	}
    
	void OnApplicationPause(bool isPaused) {

		// Ignored until the first load has synced time, since there is no clock reading to compare
		// against yet.
		if (!started) {
			return;
		}

		if(!isPaused) {

			timersCompletedWhileAway = new List<string>();
			// Last derived time before the pause. The gap is the device clock now minus this
			// value, e.g. paused at 12:00:00 and resumed at 12:10:00 gives 600 seconds.
			DateTime lastUtcTime = currentUtcTime;

			BeatniksDebugMgr.Log("Last time: " + GetTimeFromSeconds(GetUtcSeconds()));

			RefreshTime ();

			BeatniksDebugMgr.Log("Current time: " + GetTimeFromSeconds(GetUtcSeconds()));

			SetTimeElapsedWhileAway((long)(currentUtcTime - lastUtcTime).TotalSeconds);
		} else {

			// Stops Update from ticking timers until the resume path applies the away time.
			hasSetTimeAway = false;
			timeElapsedWhileAway = 0;
			timersCompletedWhileAway = null;
		}
	}

	public void StartedCountdownTimer(string name, float seconds) {
		if (OnCountdownTimerStarted != null) {
			OnCountdownTimerStarted(this, name);
		}
	}

	public void CheatTimeAdvance(float seconds) {
		SetTimeElapsedWhileAway((long)seconds);
	}

	void SetTimeElapsedWhileAway(long seconds) {
		hasSetTimeAway = true;
		timeElapsedWhileAway = seconds;

		if (timeElapsedWhileAway <= 0) {
			timeElapsedWhileAway = 0;
		}

		UpdateTimers (seconds, true);

		if (OnTimeElapsed != null) {
			OnTimeElapsed (this, timeElapsedWhileAway);
		}

		// Now react to the players' absence
		// by updating the consecutive days count

		if (SaveData.Instance && SaveData.Instance.hasLoaded) {
			// The stored day index is still from the last save here. Example: stored 19000 and
			// current 19001 adds 1; current 19003 resets the count to 1; the same day leaves it
			// unchanged.
			int lastDayIndex = SaveData.Instance.GetPrivateData().GetLocalData().GetLastDayIndex();
			int currentDayIndex = GetCurrentDayIndex();
			
			if (lastDayIndex != currentDayIndex) {

				if (currentDayIndex == (lastDayIndex + 1)) {
					SaveData.Instance.GetPrivateData().GetLocalData().ModifyValue("consecutive_days", 1);
				} else {
					SaveData.Instance.GetPrivateData().GetLocalData().SetValue("consecutive_days", 1);
				}
			}
		}
	}

	/// <summary>
	/// Formats hour, minute and second with no zero padding, e.g. 9:5:3; used only in log lines.
	/// </summary>
	string GetTimeFromSeconds(long seconds) {

		DateTime dt = epoch.AddSeconds(seconds);

		return dt.Hour + ":" + dt.Minute + ":" + dt.Second;
	}

	void UpdateTimers(float dt, bool wasAway) {

		if (!SaveData.Instance.hasLoaded) {
			return;
		}

		// Keys are copied because RemoveTimer may change the timer collection during the loop.
		List<string> keys = new List<string> (SaveData.Instance.GetPrivateData ().GetLocalData ().GetCountdownTimers ().Keys);

		foreach (string key in keys) {

			if (suspendedTimers.Contains(key)) {
				continue;
			}

			float oldTime = 0;

			if (wasAway) {
				// Remaining seconds before this tick, passed on as timeActive in the away event.
				oldTime = (float) SaveData.Instance.GetPrivateData().GetLocalData().GetCountdownTimer(key);
			}

			float timeRemaining = SaveData.Instance.GetPrivateData().GetLocalData().TickCountdownTimer(key, dt);

			if (timeRemaining <= 0) {

				if (OnCountdownTimerComplete != null) {
					OnCountdownTimerComplete(this, key);
				}

				if (wasAway && OnCountdownTimerCompleteWhileAway != null) {
					OnCountdownTimerCompleteWhileAway(this, key, oldTime);
					timersCompletedWhileAway.Add(key);
				}

				// Read again because a completion handler may have restarted the timer; only a
				// timer still at or below 0 is removed.
				if (SaveData.Instance.GetPrivateData().GetLocalData().GetCountdownTimer(key) <= 0) {
					SaveData.Instance.GetPrivateData().GetLocalData().RemoveTimer(key);
				}
			}

		}
	}

	// HashSet prevents duplicates by default
	HashSet<Component> pausers = new HashSet<Component>();
	/// <summary>
	/// Components asking for a minigame pause; events fire only when the set goes from empty to
	/// non-empty and back.
	/// </summary>
	HashSet<Component> minigamePausers = new HashSet<Component>();
	/// <summary>
	/// Timer names that UpdateTimers skips until ResumeTimer removes them.
	/// </summary>
	HashSet<String> suspendedTimers = new HashSet<String> ();

	public void AddPauser(Component c) {
		pausers.Add (c);
		Time.timeScale = 0.0f;
	}

	/// <summary>
	/// timeScale returns to 1 only once every pauser is gone; a component added twice needs only
	/// one removal.
	/// </summary>
	public void RemovePauser(Component c) {
		pausers.Remove (c);

		if (pausers.Count == 0) {
			Time.timeScale = 1.0f;
		}
	}

	public void AddMinigamePauser(Component c) {
		int oldCount = minigamePausers.Count;

		minigamePausers.Add (c);

		if (oldCount == 0 && minigamePausers.Count == 1) {
			if (OnMinigamePaused != null) {
				OnMinigamePaused (this, null);
			}

			RefreshMinigamePauseState ();
		}
	}

	public void RemoveMinigamePauser(Component c) {

		int oldCount = minigamePausers.Count;

		minigamePausers.Remove (c);

		if (oldCount != 0 && minigamePausers.Count == 0) {
			if (OnMinigameUnpaused != null) {
				OnMinigameUnpaused (this, null);
			}

			RefreshMinigamePauseState ();
		}
	}

	/// <summary>
	/// TimeMgr adds itself as a pauser only when a minigame pause is requested and the current
	/// scene's Minigame is flagged to pause. In every other case it removes itself, which restores
	/// timeScale only if no other pauser remains. It also runs on scene switches, so the pause
	/// follows the scene.
	/// </summary>
	void RefreshMinigamePauseState() {

		if (minigamePausers.Count > 0 && SceneMgr.Instance && SceneMgr.Instance.GetCurrentScene ()) {

			Minigame minigame = SceneMgr.Instance.GetCurrentScene ().GetComponent<Minigame> ();

			if (minigame) {
				if (minigame.isActuallyAMinigame || minigame.shouldPauseEvenIfNotActuallyAMinigame) {
					AddPauser (this);
					return;
				}
			}
		}

		RemovePauser (this);
	}

	public bool IsMinigamePaused() {
		return minigamePausers.Count > 0;
	}

	public void CallbackAfterTime(float seconds, System.Action action) {
		StartCoroutine (CallbackAfterTimeCoroutine (seconds, action));
	}

	/// <summary>
	/// WaitForSeconds runs on scaled time, so the callback waits longer while pausers keep
	/// timeScale at 0.
	/// </summary>
	System.Collections.IEnumerator CallbackAfterTimeCoroutine(float seconds, System.Action action) {
		yield return new WaitForSeconds (seconds);
		action ();
	}

	public void SuspendTimer(string timer) {
		suspendedTimers.Add (timer);
	}

	public void ResumeTimer(string timer) {
		suspendedTimers.Remove (timer);
	}
}
