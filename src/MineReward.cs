/*
 * Rolls and holds one mine dig result of five kinds, weighted by the "odds" values under "rewards"
 * in the "mine" data file, then gives its icon and grants it. The constructor picks the kind and
 * then sets either a count (fail, currency, premium currency) or a name (ingredient key or
 * collectible name), and GetTexture and Award read whichever field that kind set. Collectibles
 * come from MiningMgr.GetRandomCollectible. Award checks InventoryMgr, so a collectible the player
 * already owns becomes a beatnickel refund.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MineReward {
	private MineRewardType rewardType;
	private int rewardCount;
	private string rewardName;

	public MineReward() {
		GenerateRandomReward();
	}

	/// <summary>
	/// Permits generation of tutorial item, which is never a fail
	/// </summary>
	public MineReward(bool tutorial) {
		if (!tutorial) {
			GenerateRandomReward();
		} else {
			// Skips the odds table. rewardCount stays zero, since a collectible uses only its
			// name.
			rewardType = MineRewardType.kCollectible;
			rewardName = MiningMgr.Instance.GetRandomCollectible().GetName();
		}
	}

	/// <summary>
	/// Keeps a running total of the five odds in enum order, draws a float from zero to that total,
	/// and takes the first slot whose total exceeds the draw. For example, odds 10, 30, 20, 30, 10
	/// give totals 10, 40, 60, 90, 100, and a draw of 45 stops at 60, which is index 2.
	/// </summary>
	private void GenerateRandomReward() {
		DataArray rewardsArr = DataMgr.Instance.GetFileArray("mine").GetArrayWithTag("rewards");
		List<float> weights = new List<float>();
		float totalWeight = 0f;
		for (int idx = 0; idx < 5; idx++) {
			float weightCurLevel = rewardsArr.GetArrayWithTag(GetTagString((MineRewardType)idx)).GetTaggedFloat("odds");
			totalWeight += weightCurLevel;
			weights.Add(totalWeight);
		}

		float sample = UnityEngine.Random.Range(0f, weights[weights.Count - 1]);
		int rewardIdx = 0;
		foreach (float weight in weights) {
			if (sample < weight) {
				break;
			}
			rewardIdx++;
		}
		// Unity's float Random.Range can return its maximum. A draw equal to the full total
		// matches no slot and pushes the index to 5, so this clamps it to the last kind.
		if (rewardIdx >= 5) {
			rewardIdx = 4;
		}

		rewardType = (MineRewardType)rewardIdx;
		DataArray rewardArr = rewardsArr.GetArrayWithTag(GetTagString(rewardType));
		switch (rewardType) {
			case MineRewardType.kFail:
				rewardCount = rewardArr.GetTaggedInt("count");
				break;
			case MineRewardType.kCurrency:
				// The integer Random.Range excludes its upper bound. The +1 makes count_max
				// reachable, so a min of 5 and a max of 10 yield 5 through 10.
				rewardCount = UnityEngine.Random.Range(rewardArr.GetTaggedInt("count_min"), rewardArr.GetTaggedInt("count_max") + 1);
				break;
			case MineRewardType.kIngredients:
				List<string> ingredientChoices = new List<string>();
				// Keeps ingredients that have no unlock level, or whose unlock level is at or
				// below the active beatnik's current level.
				foreach (string ingredient in CookingMgr.Instance.ingredients.Keys) {
					if (!XPMgr.Instance.ingredientUnlockLevels.ContainsKey(ingredient) ||
							XPMgr.Instance.ingredientUnlockLevels[ingredient] <= XPMgr.Instance.GetCurrentBeatnikLevel()) {
						ingredientChoices.Add(ingredient);
					}
				}
				if (ingredientChoices.Count == 0) {
					// This should never happen
					rewardName = "i_1";
				} else {
					rewardName = Utl.PickOne(ingredientChoices.ToArray());
				}
				break;
			case MineRewardType.kPremiumCurrency:
				rewardCount = rewardArr.GetTaggedInt("count");
				break;
			case MineRewardType.kCollectible:
				rewardName = MiningMgr.Instance.GetRandomCollectible().GetName();
				break;
		}
	}

	private string GetTagString(MineRewardType type) {
		switch (type) {
			case MineRewardType.kFail:
				return "fail";
			case MineRewardType.kCurrency:
				return "beatnickels";
			case MineRewardType.kIngredients:
				return "ingredients";
			case MineRewardType.kPremiumCurrency:
				return "beatbux";
			case MineRewardType.kCollectible:
				return "collectible";
			default:
				return string.Empty;
		}
	}

	/// <summary>
	/// Ingredients and collectibles look up the rolled name, so that name must be a key in
	/// CookingMgr's or MiningMgr's table.
	/// </summary>
	public Texture2D GetTexture() {
		switch (rewardType) {
			case MineRewardType.kFail:
				return MineEntrance.Instance.failTex;
			case MineRewardType.kCurrency:
				return MineEntrance.Instance.currencyTex;
			case MineRewardType.kIngredients:
				return CookingMgr.Instance.ingredients[rewardName].GetTexture();
			case MineRewardType.kPremiumCurrency:
				return MineEntrance.Instance.premiumCurrencyTex;
			case MineRewardType.kCollectible:
				return MiningMgr.Instance.collectibles[rewardName].GetTexture();
			default:
				return null;
		}
	}

	public void Award(Transform t) {
        switch (rewardType) {
		    // Reports its own event, then falls through to the currency branch and pays its
		    // configured count as beatnickels.
		    case MineRewardType.kFail:
			    EventMgr.Instance.ReportGameEvent("got_single_beatnickel");
			    goto case MineRewardType.kCurrency;
            case MineRewardType.kCurrency:
                SaveData.Instance.GetPrivateData().GetLocalData().ModifyValue("mine_beatnickels_earned", rewardCount);
                HUDMgr.Instance.GiveBeatnickels(rewardCount, t.position, false, true);
                break;
            case MineRewardType.kIngredients:
		        InventoryMgr.Instance.ModifyNumIngredients(rewardName, 1);
		        GameObject addedEffect = UnityEngine.Object.Instantiate(MineEntrance.Instance.ingredientAddedPrefab) as GameObject;
		        addedEffect.transform.parent = MineEntrance.Instance.transform;
		        addedEffect.transform.position = t.position;
				SaveData.Instance.GetPrivateData().GetLocalData().ModifyValue("mine_ingredients_found", 1);
                break;
            case MineRewardType.kPremiumCurrency:
                HUDMgr.Instance.GiveBeatbucks(rewardCount, t.position, false);
					SaveData.Instance.GetPrivateData().GetLocalData().ModifyValue("mine_beatbux_found", rewardCount);
                break;
            case MineRewardType.kCollectible:
                // Ownership is checked at award time. An owned piece is refunded at its rarity
                // price, and the artifacts-found stat rises either way.
                if (InventoryMgr.Instance.HasMiningCollectible(rewardName)) {
                    int beatnickelRefund = MiningMgr.Instance.collectibles[rewardName].GetPrice();
                    HUDMgr.Instance.GiveBeatnickels(beatnickelRefund, t.position, false, true);
					SaveData.Instance.GetPrivateData().GetLocalData().ModifyValue("mine_beatnickels_earned", beatnickelRefund);
					EventMgr.Instance.ReportGameEvent("mine_repeated_artifact");
                } else {
                    InventoryMgr.Instance.AddMiningCollectible(rewardName);
                }
				SaveData.Instance.GetPrivateData().GetLocalData().ModifyValue("mine_artifacts_found", 1);
                break;
        }
	}

	public MineRewardType GetRewardType() {
		return rewardType;
	}

	/// <summary>
	/// True only for a collectible not yet owned, which matches the refund branch in Award.
	/// </summary>
	public bool RewardRequiresAction() {
		switch (rewardType) {
			case MineRewardType.kFail:
			case MineRewardType.kCurrency:
			case MineRewardType.kIngredients:
			case MineRewardType.kPremiumCurrency:
				return false;
			case MineRewardType.kCollectible:
				if (InventoryMgr.Instance.HasMiningCollectible(rewardName)) {
					return false; // If they already have the collectible, we automatically award its reward
				}
				return true;
			default:
				return false;
		}
	}

	public string GetRewardName() {
		return rewardName;
	}
}
