using UnityEngine;

/// <summary>
/// Reads one reward of a level in the "levels" data: ((action args...) (reward_type n)
/// (visible b) (icon name)). The action is a task reward, e.g. (unlock_food cake) or (bn 50).
/// </summary>
public static class LevelReward
{
	/// <summary>
	/// Gives the reward's type (reward_type, or else guessed from its action), its icon (the icon
	/// tag from the "accessories" bundle, or else the icon of the item it unlocks) and, when
	/// createReward is set, the TaskReward its action stands for; otherwise reward is null.
	/// </summary>
	public static void GetRewardInfo(DataArray rewardNode, bool createReward, out Texture2D icon, out LevelRewardType type, out TaskReward reward)
	{
		DataArray action = rewardNode.GetArray(0);
		string kind = action.GetString(0);
		string id = action.GetNumNodes() > 1 ? action.GetString(1) : string.Empty;

		type = (LevelRewardType)rewardNode.GetTaggedInt("reward_type", (int)TypeFromAction(kind));
		reward = createReward ? TaskReward.RewardFromDta(action) : null;

		string iconName = rewardNode.GetTaggedString("icon", string.Empty);
		if (iconName != string.Empty && OTAAssetMgr.Instance)
		{
			icon = OTAAssetMgr.Instance.GetAsset<Texture2D>("accessories", iconName);
		}
		else
		{
			icon = IconFromAction(kind, id);
		}
	}

	static LevelRewardType TypeFromAction(string kind)
	{
		switch (kind)
		{
			case "evolve": return LevelRewardType.kEvolution;
			case "unlock_building": return LevelRewardType.kBuilding;
			case "bn": return LevelRewardType.kCurrency;
			case "bx": return LevelRewardType.kPremiumCurrency;
			case "unlock_accessory": return LevelRewardType.kAccessoryUnlock;
			case "unlock_food": return LevelRewardType.kFoodUnlock;
			case "unlock_furniture": return LevelRewardType.kFurnitureUnlock;
			case "unlock_ingredient": return LevelRewardType.kIngredientUnlock;
			case "unlock_recipe": return LevelRewardType.kRecipeUnlock;
			case "unlock_outfit": return LevelRewardType.kOutfitUnlock;
			case "profile_float": return LevelRewardType.kMusicBuff;
		}
		return LevelRewardType.kGeneric;
	}

	static Texture2D IconFromAction(string kind, string id)
	{
		if (!OTAAssetMgr.Instance)
		{
			return null;
		}
		switch (kind)
		{
			case "unlock_accessory": return Accessory.GetAccessoryIcon(id);
			case "unlock_outfit": return Outfit.GetIcon(id);
			case "unlock_furniture": return Furniture.GetFurnitureIcon(id);
			case "unlock_food":
			case "unlock_recipe": return CookingFood.GetIcon(id);
			case "unlock_ingredient": return CookingIngredient.GetIcon(id);
		}
		return null;
	}
}
