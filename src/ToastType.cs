/// <summary>
/// What a toast reports.
/// </summary>
public enum ToastType
{
	kOther = 0,
	kAchievement = 1,
	kMinigame = 2,
	kMusic = 3,
	kTask = 4,
}
