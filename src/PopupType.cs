/// <summary>
/// The layout of a narrator popup: the "type" int of a "popups" entry. kText is 0, the value a
/// missing or unreadable type gives.
/// </summary>
public enum PopupType
{
	kText = 0,
	kOptions = 1,
	kTextEntry = 2,
	kCenteredText = 3,
	kLeftText = 4,
	kRightText = 5,
	kCenterLeftText = 6,
}
