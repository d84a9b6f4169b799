/// <summary>
/// The move a Bounce platform asks for: a tap or a swipe in one direction.
/// </summary>
public enum PlatformType
{
	kPlatformTap = 0,
	kPlatformSwipeUp = 1,
	kPlatformSwipeDown = 2,
	kPlatformSwipeLeft = 3,
	kPlatformSwipeRight = 4,
}
