using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game-event bus: code reports named moments ("kitchen_entered", "food_eaten_apple"), and
/// tasks, achievements, tutorials and animations listen for them.
/// </summary>
public class EventMgr : MonoBehaviour
{
	public delegate void GameEventHandler(string eventName);

	/// <summary>
	/// Raised with the event's name for every reported event.
	/// </summary>
	public event GameEventHandler OnEvent;

	public static EventMgr Instance { get; private set; }

	/// <summary>
	/// The frame each event last fired on.
	/// </summary>
	private Dictionary<string, int> firedFrames = new Dictionary<string, int>();

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public void ReportGameEvent(string eventName)
	{
		BeatniksDebugMgr.Log("Game event " + eventName);
		firedFrames[eventName] = Time.frameCount;
		if (OnEvent != null)
		{
			OnEvent(eventName);
		}
	}

	/// <summary>
	/// True only during the frame the event fired, listeners' handlers included, so a condition
	/// built on it is met for a moment rather than for good.
	/// </summary>
	public bool DidJustFireEvent(string eventName)
	{
		int frame;
		return firedFrames.TryGetValue(eventName, out frame) && frame == Time.frameCount;
	}
}
