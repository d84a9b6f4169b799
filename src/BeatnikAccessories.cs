/// <summary>
/// The accessory slots a beatnik wears. The values are the ids of the "body_config" accessory_data
/// entries (BeatnikBuilder reads entry 1 for the neck, 2 for shoes and 4 for glasses) and index the
/// saved accessories array, so the order must not change.
/// </summary>
public enum BeatnikAccessories
{
	kHat = 0,
	kNeck = 1,
	kShoes = 2,
	kTattoo = 3,
	kGlasses = 4,

	/// <summary>
	/// The number of slots, under the three names callers use.
	/// </summary>
	NumAccessoryParts = 5,
	NumAccessories = NumAccessoryParts,
	kNumRegular = NumAccessoryParts,
}
