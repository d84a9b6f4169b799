using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Takes the minigame scores: a minigame's own board is on Google Play Games (GameServicesMgr,
/// keyed by the high score profile name), while timed events live on the game server. Scores
/// for active leaderboard events are posted to POST &lt;session&gt;/events/&lt;id&gt;/score/ and
/// the final rank is read from GET &lt;session&gt;/events/&lt;id&gt;/rank/ (response.rank).
/// </summary>
public class LeaderboardMgr : MonoBehaviour
{
	public static LeaderboardMgr Instance { get; private set; }

	/// <summary>
	/// Event ids with a score post in flight, so one event never has two at once.
	/// </summary>
	private HashSet<int> posting = new HashSet<int>();
	private bool subscribed;

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		// Scores that could not be sent go again after each event refresh.
		if (TimedEventMgr.Instance)
		{
			TimedEventMgr.Instance.OnEventsUpdated += Instance_OnEventsUpdated;
			subscribed = true;
		}
	}

	void OnDestroy()
	{
		if (subscribed && TimedEventMgr.Instance)
		{
			TimedEventMgr.Instance.OnEventsUpdated -= Instance_OnEventsUpdated;
		}
		if (Instance == this)
		{
			Instance = null;
		}
	}

	void Instance_OnEventsUpdated(object sender, EventArgs e)
	{
		SubmitPendingEventScores();
	}

	/// <summary>
	/// Called with each submitted minigame score, before the minigame stores it as its high score.
	/// </summary>
	public void SetScore(string minigameTag, int score)
	{
		if (GameServicesMgr.Instance != null)
		{
			GameServicesMgr.Instance.SubmitLeaderboardScore(Minigame.GetHighScoreProfileIntName(minigameTag), score);
		}

		if (TimedEventMgr.Instance)
		{
			TimedEventMgr.Instance.SetMinigameScore(minigameTag, score);
			SubmitPendingEventScores();
		}
	}

	void SubmitPendingEventScores()
	{
		if (SaveData.Instance == null || !SaveData.Instance.hasLoaded || !DingoMgr.Instance)
		{
			return;
		}
		foreach (TimedEvent timedEvent in SaveData.Instance.GetPrivateData().GetLocalData().GetTimedEvents().Values)
		{
			if (timedEvent.GetNeedsToSubmitEventScore() && !posting.Contains(timedEvent.GetEventId()))
			{
				StartCoroutine(PostEventScoreCoroutine(timedEvent, timedEvent.GetCurrentHighScore()));
			}
		}
	}

	IEnumerator PostEventScoreCoroutine(TimedEvent timedEvent, int score)
	{
		int eventId = timedEvent.GetEventId();
		posting.Add(eventId);

		DingoJSONBuilder builder = new DingoJSONBuilder();
		builder.AddField("score", score);
		HTTP.Request req = new HTTP.Request("POST", EventURL(eventId, "score"), builder.GetBytes());
		DataContainer<JSONNode> response = new DataContainer<JSONNode>();
		yield return StartCoroutine(DingoMgr.Instance.SendRequest(req, response));

		posting.Remove(eventId);
		if (IsSuccess(response.data))
		{
			TimedEventMgr.Instance.MinigameScorePosted(timedEvent.GetMinigameId(), score);
		}
		else
		{
			BeatniksDebugMgr.LogWarning("Unable to post score " + score + " for event " + eventId);
		}
	}

	/// <summary>
	/// Asks the server for the player's final rank in an event; a rank of 0 or less means not
	/// placed. onError runs when the server cannot answer.
	/// </summary>
	public void GetEventRank(int eventId, Action<int> onRank, Action onError)
	{
		if (!DingoMgr.Instance)
		{
			onError();
			return;
		}
		StartCoroutine(GetEventRankCoroutine(eventId, onRank, onError));
	}

	IEnumerator GetEventRankCoroutine(int eventId, Action<int> onRank, Action onError)
	{
		DingoJSONBuilder builder = new DingoJSONBuilder();
		HTTP.Request req = new HTTP.Request("GET", EventURL(eventId, "rank"), builder.GetBytes());
		DataContainer<JSONNode> response = new DataContainer<JSONNode>();
		yield return StartCoroutine(DingoMgr.Instance.SendRequest(req, response));

		if (IsSuccess(response.data))
		{
			onRank(response.data["response"]["rank"].AsInt);
		}
		else
		{
			onError();
		}
	}

	static string EventURL(int eventId, string action)
	{
		return DingoMgr.BASE_URL + DingoMgr.Instance.GetDingoSessionPlaceholderString() + "/events/" + eventId + "/" + action + "/";
	}

	static bool IsSuccess(JSONNode json)
	{
		return json != null && (DingoReturnCode)json["result"].AsInt == DingoReturnCode.R_SUCCESS;
	}
}
