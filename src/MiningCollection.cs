/*
 * Wraps one collection entry from the mine data. Element 0 is its name, and its tags name a reward
 * and a reward kind that apply once every collectible in it is owned. MiningMgr builds it and
 * fills it through AddCollectible. Award, GetTexture and GetNameString each dispatch on the reward
 * kind to the accessory, outfit or furniture helpers.
 */
using System.Collections.Generic;
using UnityEngine;

public class MiningCollection {
	private DataArray arr;
	public string group;
	private List<MiningCollectible> collectibles = new List<MiningCollectible>();

	public MiningCollection(DataArray arr) {
		this.arr = arr;
	}

	public string GetName() {
		return arr.GetString(0);
	}

	public string GetReward() {
		// With no reward tag, the reward id is the collection's own name.
		return arr.GetTaggedString("reward", GetName());
	}

	public RewardType GetRewardType() {
		string rewardType = arr.GetTaggedString("reward_type");
		switch (rewardType) {
			case "furniture":
				return RewardType.kFurniture;
			case "accessory":
				return RewardType.kAccessory;
			case "outfit":
				return RewardType.kOutfit;
		}
		// An unknown or missing reward_type logs an error and falls back to furniture, so callers
		// still get a kind.
		BeatniksDebugMgr.LogError("Unknown reward type on mining collection " + GetName());
		return RewardType.kFurniture;
	}

	public void AddCollectible(MiningCollectible c) {
		collectibles.Add(c);
	}

	public List<MiningCollectible> GetCollectibles() {
		return collectibles;
	}

	/// <summary>
	/// An empty collection counts as complete.
	/// </summary>
	public bool IsCollectionComplete() {
		foreach (MiningCollectible c in collectibles) {
			if (!InventoryMgr.Instance.HasMiningCollectible(c.GetName())) {
				return false;
			}
		}
		return true;
	}

	// This should ONLY be called the first time the collection is completed
	// Not checked for performance reasons
	public void Award() {
		switch (GetRewardType()) {
			case RewardType.kAccessory:
				InventoryMgr.Instance.AcquireAccessory(Accessory.GetAccessoryType(GetReward()), GetReward());
				break;
			case RewardType.kOutfit:
				InventoryMgr.Instance.AddOutfit(GetReward());
				break;
			case RewardType.kFurniture:
				InventoryMgr.Instance.AcquireFurniture(Furniture.GetFurnitureType(GetReward()), GetReward());
				break;
		}
	}

	public Texture2D GetTexture() {
		switch (GetRewardType()) {
			case RewardType.kAccessory:
				return Accessory.GetAccessoryIcon(GetReward());
			case RewardType.kOutfit:
				return Outfit.GetIcon(GetReward());
			case RewardType.kFurniture:
				return Furniture.GetFurnitureIcon(GetReward());
		}
		return null;
	}

	public string GetNameString() {
		switch (GetRewardType()) {
			case RewardType.kAccessory:
				return Accessory.GetNameString(GetReward());
			case RewardType.kOutfit:
				return Outfit.GetOutfit(GetReward()).GetNameString();
			case RewardType.kFurniture:
				return Furniture.GetNameString(GetReward());
			default:
				return string.Empty;
		}
	}

	public string GetTitleString() {
		// An untagged title shows the placeholder default text.
		return TextDataMgr.Instance.GetString(arr.GetTaggedString("title", "TOKEN NEEDED IN DTA"));
	}

	public enum RewardType {
		kFurniture,
		kAccessory,
		kOutfit
	}
}
