/// <summary>
/// What a mined rock gives. MineReward walks the ints 0..4 in this order to weigh the "mine"
/// rewards, so the numbers must stay as they are.
/// </summary>
public enum MineRewardType
{
	kFail = 0,
	kCurrency = 1,
	kIngredients = 2,
	kPremiumCurrency = 3,
	kCollectible = 4,
}
