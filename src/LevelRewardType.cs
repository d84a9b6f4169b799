/// <summary>
/// The kind of a level-up reward: the "reward_type" int of a "levels" reward. It indexes the
/// reward prefab arrays of LevelMap and LevelUpUI, so the values run from 0 without gaps.
/// </summary>
public enum LevelRewardType
{
	kEvolution = 0,
	kGame = 1,
	kBuilding = 2,
	kCurrency = 3,
	kPremiumCurrency = 4,
	kGeneric = 5,
	kAccessory = 6,
	kAccessoryUnlock = 7,
	kFoodUnlock = 8,
	kFurnitureUnlock = 9,
	kIngredientUnlock = 10,
	kRecipeUnlock = 11,
	kOutfitUnlock = 12,
	kMusicBuff = 13,
}
