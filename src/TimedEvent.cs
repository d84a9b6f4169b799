/*
 * Models one timed event, either beating a minigame high score or reaching a leaderboard rank, set
 * up from a JSON node that gives its type, reward, minigame and countdowns to start and end. Tick
 * lowers both countdowns, and UpdateStatus derives pending, active or finished from them, telling
 * TimedEventMgr of each change and mirroring the event into a TaskMgr task through SyncTaskState.
 * Scores arrive through SetScoreIfHigher, which either succeeds at once or records a best score
 * awaiting submission. Save and Load write the JSON text and the changing counters in a fixed
 * order so progress survives restarts.
 */
using System.IO;
using UnityEngine;
using System;
using SimpleJSON;


public class TimedEvent : SerializableData
{
    public event DefaultHandler OnSucceeded;
    public event DefaultHandler OnFailed;
    
    /// <summary>
    /// Stream format version; Load accepts only this value.
    /// </summary>
    private const int VERSION = 0;
    private JSONNode node;
    private int eventId;
    private TimedEventType type;
    private string minigameId;
    private TimedEventRewardType rewardType;
    private int rewardAmount;
    private int rankToBeat;
    private TimedEventStatus status;
    private double secondsToStart;
    private double secondsToEnd;
    private bool succeeded;
    private bool failed;
    /// <summary>
    /// True while Load runs, so status changes found during a restore do not notify TimedEventMgr.
    /// </summary>
    private bool loading;
    /// <summary>
    /// -1 means the score to beat has not been captured yet; SyncSaveState fills it once the event
    /// is active.
    /// </summary>
    private int highScoreToBeat = -1;
    /// <summary>
    /// Starts true so a leaderboard event with no recorded score is not reported as needing
    /// submission.
    /// </summary>
    private bool currentHighScoreSubmitted = true;
    private int currentHighScore = 0;
    /// <summary>
    /// Once set, the status stays finished whatever the countdowns say.
    /// </summary>
    private bool definitivelyFinished = false;
    private bool isSuccessBeingEvaluated = false;

    public bool IsValid() {
        // A failed parse in Load leaves node null, and the sync methods then do nothing.
        return node != null;
    }
    
    public void ConfigureFromJSON(JSONNode node)
    {
        if (node == null) {
            return;
        }
        
        this.node = node;
        
        eventId = node["id"].AsInt;
        type = StringToType((string)node["type"]);

        rewardType = StringToRewardType((string)node["rewards"]["reward_type"]);

        JSONNode rewards = node["rewards"];
        JSONArray tiers = rewards["tiers"].AsArray;

        // Only a single tier is supported; any other count logs an error and leaves reward and
        // rank at 0.
        if (tiers.Count != 1) {
			BeatniksDebugMgr.LogError("Expected 1 reward tier, found " + tiers.Count);
            rewardAmount = 0;
            rankToBeat = 0;
        } else {
            rewardAmount = tiers[0]["value"].AsInt;
            rankToBeat = tiers[0]["to_rank"].AsInt;
        }
        
        minigameId = (string)node["minigame"];
        
        // Read as whole seconds; Load replaces both with the saved values afterwards.
        secondsToEnd = node["seconds_to_end"].AsInt;
        secondsToStart = node["seconds_to_start"].AsInt;

        UpdateStatus();

        // An end already in the past marks the event finished for good, so later countdown changes
        // cannot reopen it.
        if (secondsToEnd < 0) {
            SetDefinitivelyFinished();
        }
    }

	public void SetDefinitivelyFinished() {
		definitivelyFinished = true;
		UpdateStatus ();
	}

    string GetTaskName() {
        return "event_" + eventId;
    }
    
    public void Tick(float time) {
        secondsToEnd -= time;
        secondsToStart -= time;

        UpdateStatus();
    }

    void UpdateStatus() {
        // Finished outranks active, and active outranks pending. Example: secondsToStart -10 with
        // secondsToEnd 50 gives active; secondsToEnd -1 gives finished whatever secondsToStart is.
        // Work is done only on a change, so calling this every tick notifies the manager once per
        // transition.
        TimedEventStatus newStatus = status;

        if (secondsToEnd < 0 || definitivelyFinished) {
            newStatus = TimedEventStatus.kFinished;
        } else if (secondsToStart < 0) {
            newStatus = TimedEventStatus.kActive;
        } else {
            newStatus = TimedEventStatus.kPending;
        }

        if (newStatus != status) {
            status = newStatus;

            if (!loading) {
                if (status == TimedEventStatus.kActive) {
                    TimedEventMgr.Instance.TimedEventBecameActive(this);
                } else if (status == TimedEventStatus.kFinished) {
                    TimedEventMgr.Instance.TimedEventFinished(this);
                } else if (status == TimedEventStatus.kPending) {
                    TimedEventMgr.Instance.TimedEventPending(this);
                }
            }

            // Save state runs first so a beat-high-score event captures its target before the task
            // is synced.
            SyncSaveState();
            SyncTaskState();
        }
    }

    public void SyncTaskState() {

        // Returns without effect until the event is valid, TaskMgr and its task table exist and
        // events are unlocked; it runs again on each status change and outcome.
        if (!IsValid()) {
            return;
        }

        if (!TaskMgr.Instance) {
            return;
        }

        // isn't initialized, deserializing
        if (TaskMgr.Instance.tasks == null) {
            return;
        }

        if (!TimedEventMgr.Instance.IsUnlocked()) {
            return;
        }
        
        // The task is created on the first sync from the text built by GetTaskString.
        if (!TaskMgr.Instance.tasks.ContainsKey(GetTaskName())) {
            TaskMgr.Instance.AddTaskFromDta(GetTaskString());
        }
        
        Task task = TaskMgr.Instance.tasks[GetTaskName()];

        // Success completes the task only from states that have not reached an end; failure fails
        // it unless it is already failed.
        if (succeeded) {
            
            switch(task.GetTaskState()) {
                case TaskState.kActivating:
                case TaskState.kActivated:
                case TaskState.kVisibleLocked:
                case TaskState.kHidden:
                case TaskState.kNone:
                    task.CompleteTask();
                break;
            }
        
        } else if (failed) {
            
            switch(task.GetTaskState()) {
                case TaskState.kFailed:
                break;
                default:
                    task.FailTask();
                break;
            }
            
        } else {
            if (status == TimedEventStatus.kActive) {
                switch(task.GetTaskState()) {
                    case TaskState.kNone:
                    case TaskState.kHidden:
                    case TaskState.kVisibleLocked:
                        task.ActivateTask();
                    break;
                }
                
            } else if (status == TimedEventStatus.kFinished) {
                
                // A finished beat-high-score event without success is failed here; Failed calls
                // back into this method, which then takes the failed branch. Leaderboard rush
                // events are left for NeedsSuccessEvaluation instead.
                if (!succeeded && type == TimedEventType.kBeatHighScore) {
                    Failed();
                }
                
            } else if (status == TimedEventStatus.kPending) {
                // Pending resets the task, so an event that moves back to pending starts its task
                // over.
                task.ResetTask();
            }
        }
    }

    public void SyncSaveState() {
        if (!IsValid()) {
            return;
        }

        if (SaveData.Instance == null) {
            return;
        }

        if (!SaveData.Instance.hasLoaded) {
            return;
        }
        
        // Captured once, when a beat-high-score event is active and save data has loaded, so the
        // target is the best score when the event opened. Example: a stored best of 1200 makes
        // 1201 the lowest winning score.
        if (type == TimedEventType.kBeatHighScore) {
            if (highScoreToBeat < 0) {
                if (status == TimedEventStatus.kActive) {
                    highScoreToBeat = Minigame.GetHighScore(minigameId);
                }
            }
        }
    }
    
    public string GetTitleString()
    {
        if (node == null) {
            return string.Empty;
        }

        // Unlisted languages fall back to the English title.
        switch(Language.GetLanguage()) {
        	case SystemLanguage.English:
                return (string)node["title_eng"];
            case SystemLanguage.French:
                return (string)node["title_fre"];
            case SystemLanguage.Italian:
                return (string)node["title_ita"];
            case SystemLanguage.German:
                return (string)node["title_deu"];
            case SystemLanguage.Spanish:
                return (string)node["title_esl"];
            case SystemLanguage.Russian:
                return (string)node["title_rus"];
            case SystemLanguage.Portuguese:
                return (string)node["title_ptb"];
            default:
                return (string)node["title_eng"];
        }
    }

    public override void Load(BinaryReader s)
    {
        int version = DeserializeInt(s);
        CheckVersion(version, VERSION, VERSION, "TimedEvent");

        // Set before ConfigureFromJSON so status changes during the restore stay silent.
        loading = true;
        
        string nodeString = DeserializeString(s);

        // A parse or configure failure is logged and leaves node null, making the event invalid;
        // the remaining fields are still read so the stream stays aligned.
        try {
            if (nodeString == string.Empty) {
                node = null;
            } else {
                node = JSON.Parse(nodeString);
                ConfigureFromJSON(node);
            }
        } catch (Exception e) {
            Debug.LogException(e);
            BeatniksDebugMgr.LogError("Unable to configure event from serialized data");
            node = null;
        }

        // These overwrite the countdowns ConfigureFromJSON just set, restoring saved progress; the
        // read order must match Save.
        secondsToStart = DeserializeDouble(s);
        secondsToEnd = DeserializeDouble(s);
        highScoreToBeat = DeserializeInt(s);
        currentHighScore = DeserializeInt(s);
        currentHighScoreSubmitted = DeserializeBool(s);
        succeeded = DeserializeBool(s);
        failed = DeserializeBool(s);

        // Status is recomputed from the restored counters while loading is still true.
        UpdateStatus();
        loading = false;
    }
    
    public override void Save(BinaryWriter s)
    {
        SerializeInt(s, VERSION);
        // A null node is written as an empty string, which Load turns back into null.
        SerializeString(s, node == null ? string.Empty : node.ToString());
        SerializeDouble(s, secondsToStart);
        SerializeDouble(s, secondsToEnd);
        SerializeInt(s, highScoreToBeat);
        SerializeInt(s, currentHighScore);
        SerializeBool(s, currentHighScoreSubmitted);
        SerializeBool(s, succeeded);
        SerializeBool(s, failed);
    }
    
    public string GetTaskString()
    {
        // Builds the task definition text for TaskMgr. A leaderboard rush gets one objective whose
        // completion is false, so it never completes by itself; a beat-high-score event adds an
        // objective completed at the minigame's scene, looked up in the minigames data by
        // minigameId. An undefined reward type leaves the currency code empty.
        string curr = string.Empty;

        switch(rewardType) {
            case TimedEventRewardType.kCurrency:
			curr = "bn";
                break;
            case TimedEventRewardType.kPremiumCurrency:
			curr = "bx";
                break;
            case TimedEventRewardType.kXP:
			curr = "xp";
                break;
        }

        if (type == TimedEventType.kLeaderboardRush) {
			return string.Format(@"
         event_{0} 
            (activation (false))
            (objectives
               (a
                  (completion
                     (false)
                  )
               )
            )
            (end_rewards
               ({1} {2})
            )
            (event {0})
         ", eventId, curr, rewardAmount);
        } else {
            DataArray minigames = DataMgr.Instance.GetFileArray("minigames");
            string minigameClassName = minigames.GetArrayWithTag(minigameId).GetTaggedString("scene");
            
            return string.Format(@"
         event_{0} 
            (activation (false))
            (objectives
               (a
                  (completion
                     (location {3})
                  )
               )
               (b
                  (completion
                     (false)
                  )
               )
            )
            (end_rewards
               ({1} {2})
            )
            (event {0})
         ", eventId, curr, rewardAmount, minigameClassName);
        }
    }
    
    public static TimedEventType StringToType(string s)
    {
        // Unknown strings log an error and map to kUndefined instead of throwing.
        if (s == "beat_high_score") {
            return TimedEventType.kBeatHighScore;
        } else if (s == "leaderboard_rush") {
            return TimedEventType.kLeaderboardRush;
        } else {
            BeatniksDebugMgr.LogError("Unknown event type " + s);
            return TimedEventType.kUndefined;
        }
    }
    
    public static TimedEventStatus StringToStatus(string s)
    {
        if (s == "pending") {
            return TimedEventStatus.kPending;
        } else if (s == "active") {
            return TimedEventStatus.kActive;
        } else if (s == "finished") {
            return TimedEventStatus.kFinished;
        } else {
            BeatniksDebugMgr.LogError("Unknown event status " + s);
            return TimedEventStatus.kUndefined;
        }
    }
    
    public static TimedEventRewardType StringToRewardType(string s)
    {
        if (s == "xp") {
            return TimedEventRewardType.kXP;
        } else if (s == "bn") {
            return TimedEventRewardType.kCurrency;
        } else if (s == "bb") {
            return TimedEventRewardType.kPremiumCurrency;
        } else {
            BeatniksDebugMgr.LogError("Unknown event reward type " + s);
            return TimedEventRewardType.kUndefined;
        }
    }

    public float GetSecondsToEnd() {
        return (float)secondsToEnd;
    }
    
    public bool DidSucceed() {
        return succeeded;
    }
    
    public void Succeeded()
    {
        // Succeeded and Failed keep the two flags exclusive, then sync the task before telling the
        // manager and raising the event, so listeners see the task already updated.
        succeeded = true;
        failed = false;

        SyncTaskState();
        TimedEventMgr.Instance.TimedEventSucceeded(this);

        if (OnSucceeded != null) {
            OnSucceeded(this, null);
        }
    }
    
    public void Failed()
    {
		BeatniksDebugMgr.Log("EVENT " + eventId + " FAILED");

        succeeded = false;
        failed = true;

        SyncTaskState();
        TimedEventMgr.Instance.TimedEventFailed(this);

        if (OnFailed != null) {
            OnFailed(this, null);
        }
    }
    
    bool IsBeatHighScoreBeatableNow() {
        return type == TimedEventType.kBeatHighScore &&
                status == TimedEventStatus.kActive &&
                !succeeded &&
                !failed;
    }

    public TimedEventType GetEventType() {
        return type;
    }

    public bool IsDefinitivelyFinished() {
        return definitivelyFinished;
    }

    public int GetEventId() {
        return eventId;
    }

    public int GetLeaderboardRankToBeat() {
        return rankToBeat;
    }

    public bool IsSuccessBeingEvaluated() {
        return isSuccessBeingEvaluated;
    }

    public void SetSuccessBeingEvaluated(bool b) {
        isSuccessBeingEvaluated = b;
    }

    public bool NeedsSuccessEvaluation() {
        // True for a finished leaderboard rush with no outcome yet; SetSuccessBeingEvaluated(true)
        // stops it being picked up again while an evaluation runs.
        return type == TimedEventType.kLeaderboardRush &&
            status == TimedEventStatus.kFinished &&
            !succeeded &&
            !failed &&
            !isSuccessBeingEvaluated;
    }

    public TimedEventStatus GetStatus() {
        return status;
    }

    public string GetMinigameId() {
        return minigameId;
    }

    public void SetScoreIfHigher(int score) {

        // A beat-high-score event needs a strictly higher score: with a target of 500, 500 does
        // nothing and 501 succeeds. A leaderboard rush keeps a new best and flags it unsubmitted
        // until ScoreSubmitted sees the same value.
        if (type == TimedEventType.kBeatHighScore) {
            if (score > highScoreToBeat && IsBeatHighScoreBeatableNow()) {
                Succeeded();
            }
        } else if (type == TimedEventType.kLeaderboardRush) {
            if (score > currentHighScore) {
                currentHighScore = score;
                currentHighScoreSubmitted = false;
            }
        }

    }

    public void ScoreSubmitted(int score) {
        if (type == TimedEventType.kLeaderboardRush) {
            // Only a submission of the current best clears the flag; an older, lower score does
            // not.
            if (score == currentHighScore) {
                currentHighScoreSubmitted = true;
            }
        }
    }

    public string GetObjectiveString(string objective) {
        // For objective a, a leaderboard rush fills %0 with the rank and %1 with the minigame
        // title, while a beat-high-score event fills %0 with the title. Any other objective name
        // gets the beat-score text with the captured target in %0.
        if (objective == "a") {
            if (type == TimedEventType.kLeaderboardRush) {
                string str = TextDataMgr.Instance.GetString("event_leaderboard_desc");
                str = str.Replace("%0", rankToBeat.ToString());
                str = str.Replace("%1", TextDataMgr.Instance.GetString(DataMgr.Instance.GetFileArray("minigames").GetArrayWithTag(minigameId).GetTaggedString("title_token")));
                return str;
            } else {
                string str = TextDataMgr.Instance.GetString("event_beat_score_play_desc");
                str = str.Replace("%0", TextDataMgr.Instance.GetString(DataMgr.Instance.GetFileArray("minigames").GetArrayWithTag(minigameId).GetTaggedString("title_token")));
                return str;
            }
        } else {
            string str = TextDataMgr.Instance.GetString("event_beat_score_beat_desc");
            str = str.Replace("%0", highScoreToBeat.ToString());
            return str;
        }
    }

    public int GetReward() {
        return rewardAmount;
    }

    public TimedEventRewardType GetRewardType() {
        return rewardType;
    }

    public bool GetNeedsToSubmitEventScore() {
        // True for an active leaderboard rush whose best score has not been submitted yet.
        return type == TimedEventType.kLeaderboardRush &&
            !currentHighScoreSubmitted &&
            status == TimedEventStatus.kActive;
    }

    public int GetCurrentHighScore() {
        return currentHighScore;
    }
}
