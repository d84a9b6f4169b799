/*
 * Keeps a saved dictionary of timed events in line with the server's event list and moves them
 * forward with elapsed time. Start subscribes to time, data-loaded and tasks-created events. A
 * server fetch runs only once save data has loaded and tasks exist, and the updating flag allows
 * one fetch at a time. Update ticks every event with unscaled frame time and counts down to the
 * next fetch, while time that passed while away arrives through OnTimeElapsed. After a fetch,
 * received events are configured, events no longer listed are finished or failed, and
 * leaderboard-rush events get a rank check. Score methods send scores to active events whose
 * minigame id matches a tag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class TimedEventMgr : MonoBehaviour {

	/// <summary>
	/// Seconds until the next fetch. It starts at 0, so the first Update after loading subtracts
	/// the frame time, goes negative and starts a fetch.
	/// </summary>
	float timeUntilUpdate;

	/// <summary>
	/// Expiry window in seconds. A value of 2 days gives 2 * 86400 = 172800.
	/// </summary>
	int secondsToExpire;
	

	/// <summary>
	/// True while GetEventsCoroutine is running. UpdateEventsIfReady and
	/// CheckLeaderboardRushCoroutine both check it so fetches don't overlap.
	/// </summary>
	bool updating;

	int secondsBetweenSuccessfulUpdates = 3600; // How long to wait until we request events from the server again after a successful refresh
	int secondsBetweenUnsuccessfulUpdates = 900; // How long to wait until we request events from the server again after an unsuccessful refresh

	public static TimedEventMgr Instance { get; private set; }
	void Awake() {
		Instance = this;
	}

	void OnDestroy() {
		if ( Instance == this ) {
			Instance = null;
		}
		if ( TimeMgr.Instance ) {
			TimeMgr.Instance.OnTimeElapsed -= Instance_OnTimeElapsed;
		}
		if ( SaveData.Instance ) {
			SaveData.Instance.OnDataLoaded -= Instance_OnDataLoaded;
		}
		if ( TaskMgr.Instance ) {
			TaskMgr.Instance.OnTasksCreated -= Instance_OnTasksCreated;
		}
	}

	void Start() {
		TimeMgr.Instance.OnTimeElapsed += Instance_OnTimeElapsed;
		SaveData.Instance.OnDataLoaded += Instance_OnDataLoaded;
		TaskMgr.Instance.OnTasksCreated += Instance_OnTasksCreated;
		// Time away may have been recorded before this subscribed, so it is applied here as well.
		if ( TimeMgr.Instance.hasSetTimeAway ) {
			Instance_OnTimeElapsed( null, TimeMgr.Instance.timeElapsedWhileAway );
		}
	}

	void TimedEventMgr_OnUnlocked (object sender, System.EventArgs args) {
		// Sync tasks for all the unlocked events
		foreach( TimedEvent e in TimedEvents().Values ) {
			e.SyncTaskState();
		}
	}

	public bool IsUnlocked() {
		return UnlockMgr.Instance.GetData( "timed_events" ).GetUnlocked();
	}

	void Instance_OnTasksCreated (object sender, System.EventArgs e)
	{
		UpdateEventsIfReady();
		// For any timed event tasks that we've just created, set their state
		foreach( TimedEvent tE in TimedEvents().Values ) {
			tE.SyncTaskState();
		}
	}

	Dictionary<int,TimedEvent> TimedEvents() {
		return SaveData.Instance.GetPrivateData().GetLocalData().GetTimedEvents();
	}

	void Instance_OnDataLoaded (object sender, System.EventArgs e)
	{
		secondsToExpire = DataMgr.Instance.GetFileArray( "global" ).GetTaggedInt( "event_expiration_days" ) * 24 * 60 * 60;

		int loadedGameVersion = SaveData.Instance.GetPrivateData().GetLocalData().loadedVersion;

		// Saves loaded with a version from 0 to 24 get timed events unlocked directly.
		if ( loadedGameVersion >= 0 && loadedGameVersion < 25 ) {
			UnlockMgr.Instance.GetData( "timed_events" ).SetUnlocked();
		}

		if ( !IsUnlocked() ) {
			// While still locked, subscribing here lets every event sync its task state once the
			// unlock happens.
			UnlockMgr.Instance.GetData( "timed_events" ).OnUnlocked += TimedEventMgr_OnUnlocked;
		}
		UpdateEventsIfReady();
		// Sync every event's save states now that the data is loaded
		foreach( TimedEvent tE in TimedEvents().Values ) {
			tE.SyncSaveState();
		}

	}

	void Instance_OnTimeElapsed (object sender, long secondsElapsed)
	{
		// Ticks are dropped until save data has loaded, because TimedEvents reads from it.
		if ( SaveData.Instance.hasLoaded ) {
			Tick( secondsElapsed );
		}
	}

	void Tick( float seconds ) {
		foreach( TimedEvent e in TimedEvents().Values ) {
			e.Tick( seconds );
		}
		// Once this goes negative, Update starts a fetch.
		timeUntilUpdate -= seconds;
	}

	/// <summary>
	/// All three guards must pass: data loaded, tasks created, no fetch in progress.
	/// </summary>
	void UpdateEventsIfReady() {
		if ( !SaveData.Instance.hasLoaded ) {
			return;
		}
		if ( !TaskMgr.Instance.hasCreatedTasks ) {
			return;
		}
		if ( updating ) {
			return;
		}

		StartCoroutine( GetEventsCoroutine() );
	}

	public void RequestEventUpdate() {
		UpdateEventsIfReady();
	}

	void Update() {
		if ( !SaveData.Instance.hasLoaded ) {
			return;
		}

		Tick( Time.unscaledDeltaTime );

		if ( !updating && timeUntilUpdate < 0 ) {
			UpdateEventsIfReady();
		}
	}

	IEnumerator GetEventsCoroutine() {
		updating = true;
		string url = DingoMgr.BASE_URL + DingoMgr.Instance.GetDingoSessionPlaceholderString() + "/events/";
		DingoJSONBuilder builder = new DingoJSONBuilder();
		HTTP.Request req = new HTTP.Request( "GET", url, builder.GetBytes() );
		DataContainer<JSONNode> response = new DataContainer<JSONNode>();
		yield return StartCoroutine( DingoMgr.Instance.SendRequest( req, response ) );
		// No data means the request itself failed. The retry then waits
		// secondsBetweenUnsuccessfulUpdates instead of the full hour.
		if ( response.data == null ) {
			BeatniksDebugMgr.LogWarning("Failed to update timed events", 0);
			updating = false;
			timeUntilUpdate = secondsBetweenUnsuccessfulUpdates;
			yield break;
		}
		JSONNode json = response.data;
		DingoReturnCode result = (DingoReturnCode)json["result"].AsInt;
		if ( result == DingoReturnCode.R_SUCCESS ) {
			HashSet<int> receivedEventIds = new HashSet<int>();

			JSONNode events = json["response"]["events"];
			foreach( JSONNode e in events.AsArray ) {
				// With a 7-day window of 604800 seconds, an event at -700000 is skipped. An event
				// at -3600 is still configured, so recently ended events keep updating.
				if ( e["seconds_to_end"].AsInt < -secondsToExpire ) { // It's expired, skip it
					Debug.Log( "Expired" );
				}
				else { 
					int id = e["id"].AsInt;
					// Creates and stores a new TimedEvent if this id is not known yet.
					TimedEvent thisEvent = GetTimedEvent( id );
				
					// Configure this timed event from JSON
					thisEvent.ConfigureFromJSON( e );

					// Record that we updated it
					receivedEventIds.Add( id );
				}
			}

			// Mark the timed events that we've stopped hearing about
			HashSet<int> eventsToDelete = new HashSet<int>();
			// Unlisted high-score events stay and are marked definitively finished, while other
			// unlisted events fail. Their removal waits for the next loop because the dictionary
			// is being enumerated here.
			foreach( int id in TimedEvents().Keys ) {
				if ( !receivedEventIds.Contains( id ) ) {
					if ( TimedEvents()[id].GetEventType() == TimedEventType.kBeatHighScore ) {
						TimedEvents()[id].SetDefinitivelyFinished();
					}
					else {
						eventsToDelete.Add( id );
						TimedEvents()[id].Failed();
					}
				}
			}
			// Remove the timed events we've stopped hearing about
			foreach( int id in eventsToDelete ) {
				TimedEvents().Remove( id );
			}

			// Events that now need their success judged go to TimedEventFinished, which only acts
			// on leaderboard-rush events.
			foreach( KeyValuePair<int,TimedEvent> kvp in TimedEvents() ) {
				if ( kvp.Value.NeedsSuccessEvaluation() ) {
					TimedEventFinished( kvp.Value );
				}
			}

			timeUntilUpdate = secondsBetweenSuccessfulUpdates;
		}
		else {
			timeUntilUpdate = secondsBetweenUnsuccessfulUpdates;
		}
		// Raised after a response with any result code, but not when no response arrived.
		if ( OnEventsUpdated != null ) {
			OnEventsUpdated( this, null );
		}
		updating = false;
	}

	public void TimedEventBecameActive( TimedEvent e ) {
	}

	public void TimedEventFinished( TimedEvent e ) {
		if ( e.GetEventType() == TimedEventType.kLeaderboardRush ) {
			StartCoroutine( CheckLeaderboardRushCoroutine( e ) );
		}
	}

	/// <summary>
	/// The success-being-evaluated flag stops duplicate checks and is cleared on each later exit
	/// path. The rank is only requested once the event is definitively finished, waiting for a
	/// running fetch and then fetching again if needed.
	/// </summary>
	IEnumerator CheckLeaderboardRushCoroutine( TimedEvent e ) {
		if ( e.IsSuccessBeingEvaluated() ) {
			yield break;
		}
		e.SetSuccessBeingEvaluated( true );
		if ( !e.IsDefinitivelyFinished() ) {
			// Wait until events are done updating
			while( updating ) {
				yield return null;
			}
			// If the event is STILL not finished, do a full event update to make sure we're not out of date
			if ( !e.IsDefinitivelyFinished() ) {
				yield return StartCoroutine( GetEventsCoroutine() );
				// If the event is STILL not finished, give up
				if ( !e.IsDefinitivelyFinished() ) {
					e.SetSuccessBeingEvaluated( false );
					yield break;
				}
			}
		}
		// Event is definitely finished, so now we can figure out the rank
		LeaderboardMgr.Instance.GetEventRank( e.GetEventId(), ( int rank )=>{
			// A rank of 0 or below counts as no rank and fails. With a rank to beat of 10, rank 7
			// succeeds and rank 12 fails.
			if ( rank <= 0 ) {
				e.Failed();
			}
			else if ( rank <= e.GetLeaderboardRankToBeat() ) {
				e.Succeeded();
			}
			else {
				e.Failed();
			}
			e.SetSuccessBeingEvaluated( false );
		}, ()=>{
			// Clearing the flag on error lets a later call try the check again.
			BeatniksDebugMgr.LogWarning( "Unable verify event state", 0 );
			e.SetSuccessBeingEvaluated( false );
		});
	}

	public void TimedEventPending( TimedEvent e ) {
	}

	public void TimedEventSucceeded( TimedEvent e ) {
	}

	public void TimedEventFailed( TimedEvent e ) {

	}

	/// <summary>
	/// Looks up the event by id, adding a new empty one first if the id is missing.
	/// </summary>
	public TimedEvent GetTimedEvent( int id ) {
		TimedEvent thisEvent;
		if ( TimedEvents().ContainsKey( id ) ) {
			thisEvent = TimedEvents()[id];
		}
		else {
			thisEvent = new TimedEvent();
			TimedEvents()[id] = thisEvent;
		}
		return thisEvent;
	}

	/// <summary>
	/// Applies to every active event with a matching minigame id, not just the first one.
	/// </summary>
	public void SetMinigameScore( string tag, int score ) {
		foreach( KeyValuePair<int,TimedEvent> kvp in TimedEvents() ) {
			if ( kvp.Value.GetStatus() == TimedEventStatus.kActive && kvp.Value.GetMinigameId() == tag ) {
				kvp.Value.SetScoreIfHigher( score );
			}
		}
	}

	/// <summary>
	/// Minigames should call this when a score is submitted
	/// </summary>
	public void MinigameScorePosted( string tag, int score ) {
		foreach( KeyValuePair<int,TimedEvent> kvp in TimedEvents() ) {
			if ( kvp.Value.GetStatus() == TimedEventStatus.kActive && kvp.Value.GetMinigameId() == tag ) {
				kvp.Value.ScoreSubmitted( score );
			}
		}
	}

	/// <summary>
	/// Returns the first match in dictionary enumeration order, or null if none match.
	/// </summary>
	public TimedEvent GetActiveEventForMinigame( string tag ) {
		foreach( KeyValuePair<int,TimedEvent> kvp in TimedEvents() ) {
			if ( kvp.Value.GetStatus() == TimedEventStatus.kActive && kvp.Value.GetMinigameId() == tag ) {
				return kvp.Value;
			}
		}
		return null;
	}

	public TimedEvent GetActiveEvent() {
		foreach( KeyValuePair<int,TimedEvent> kvp in TimedEvents() ) {
			if ( kvp.Value.GetStatus() == TimedEventStatus.kActive ) {
				return kvp.Value;
			}
		}
		return null;
	}

	public event DefaultHandler OnEventsUpdated;
}
