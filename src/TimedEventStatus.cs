/// <summary>
/// Where a timed event is in its schedule. kUndefined is 0, the status a new event starts with,
/// so its first real status counts as a change.
/// </summary>
public enum TimedEventStatus
{
	kUndefined = 0,
	kPending = 1,
	kActive = 2,
	kFinished = 3,
}
