/// <summary>
/// A beatnik's body-part slots. The values are the part ids of the "body_config" part_data and of
/// "body_parts", and the saved parts array is indexed by them, so the order is part of the data and
/// save formats and must not change. Parts run 0..9 without gaps.
/// </summary>
public enum BeatnikParts
{
	kBody = 0,
	kEyes = 1,
	kMouth = 2,
	kForehead = 3,
	kHeadSide = 4,
	kBack = 5,
	kArms = 6,
	kLegs = 7,
	kTail = 8,
	kTopMost = 9,

	/// <summary>
	/// The number of parts. It also stands for "no part pending" (BeatnikBrain, EvolutionMgr,
	/// LevelMap), and EvolutionSpotlight's saved default of 10 relies on it being 10.
	/// </summary>
	kNumBodyParts = 10,
	kNum = kNumBodyParts,
	NumParts = kNumBodyParts,

	/// <summary>
	/// No part: above every real part, so "part &lt; kTopMost" is false for it as for kNumBodyParts.
	/// </summary>
	kNone = 11,
}
