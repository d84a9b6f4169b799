/// <summary>
/// The state of a music player. kIdle is 0, the state a player starts in.
/// </summary>
public enum PlaybackState
{
	kIdle = 0,
	kPreparing = 1,
	kPrepared = 2,
	kPlaying = 3,
	kPaused = 4,
	kFinished = 5,
	kStopped = 6,
	kError = 7,
	kInvalid = 8,
}
