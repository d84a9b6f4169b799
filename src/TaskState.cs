/// <summary>
/// The life of a task or objective, in order. It is saved as an int (TaskSerializedData, and the
/// plain ints of saves before version 17), so the numbers must not change. kNone is 0, the state
/// of fresh save data.
/// </summary>
public enum TaskState
{
	kNone = 0,
	kHidden = 1,
	kBlocked = 2,
	kVisibleLocked = 3,
	kActivating = 4,
	kActivated = 5,
	kCompleted = 6,
	kRedeeming = 7,
	kRedeemed = 8,
	kFailed = 9,
}
