/// <summary>
/// The kind of a server-run timed event, read from its type string (TimedEvent.StringToType).
/// </summary>
public enum TimedEventType
{
	kUndefined = 0,
	kBeatHighScore = 1,
	kLeaderboardRush = 2,
}
