/// <summary>
/// What a timed event pays out, read from its reward type string (TimedEvent.StringToRewardType).
/// </summary>
public enum TimedEventRewardType
{
	kUndefined = 0,
	kXP = 1,
	kCurrency = 2,
	kPremiumCurrency = 3,
}
