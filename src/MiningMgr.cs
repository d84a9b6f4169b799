/*
 * Singleton that loads the mine configuration into lookup tables of groups, collections and
 * collectibles. It picks weighted random collectibles and keeps the daily mine attempt state in
 * local save data. Config loads at Start if DataMgr has already finalized, and again on every data
 * update. mine_available is refreshed when save data loads and when the app resumes. Daily state
 * is keyed by a stored day index: the free attempt is recorded by UseDailyMineAttempt, then a
 * secondary attempt that can be paid for by SetPaidForSecondaryMineAttempt and
 * UseDailyMineSecondaryAttempt.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MiningMgr : MonoBehaviour {
	public static MiningMgr Instance { get; private set; }

	/// <summary>
	/// Keyed by the group name taken from element 0 of each group array.
	/// </summary>
	[HideInInspector] public Dictionary<string, List<MiningCollection>> collectionGroups;
	[HideInInspector] public Dictionary<string, MiningCollection> collections;
	[HideInInspector] public Dictionary<string, MiningCollectible> collectibles;

	// So we can know if a given asset is part of a reward collection without iterating over
	// a collection's collectibles each time we change something like an outfit
	private HashSet<string> furnitureInCollections = new HashSet<string>();
	private HashSet<string> accessoriesInCollections = new HashSet<string>();
	private HashSet<string> outfitsInCollections = new HashSet<string>();

	private void Awake() {
		Instance = this;
	}

	private void Start() {
		// Subscribing before checking readiness covers both orders. Data that is already ready is
		// handled now, and later data arrives through the events.
		DataMgr.Instance.OnDataUpdated += Instance_OnDataUpdated;
		if (DataMgr.Instance.hasFinalized) {
			LoadConfig();
		}

		SaveData.Instance.OnDataLoaded += Instance_OnDataLoaded;
		if (SaveData.Instance.hasLoaded) {
			// The handler ignores its arguments, so nulls are passed here.
			Instance_OnDataLoaded(null, null);
		}
	}

	private void Instance_OnDataLoaded(object sender, EventArgs e) {
		SaveData.Instance.GetPrivateData().GetLocalData().SetValue("mine_available", !HasMinedToday());
	}

	private void OnApplicationPause(bool paused) {
		if (!paused && SaveData.Instance && SaveData.Instance.hasLoaded) {
			// A resume can fall on a new day index, so availability is recomputed after unpausing.
			SaveData.Instance.GetPrivateData().GetLocalData().SetValue("mine_available", !HasMinedToday());
		}
	}

	private void OnDestroy() {
		if (DataMgr.Instance != null) {
			DataMgr.Instance.OnDataUpdated -= Instance_OnDataUpdated;
		}
        if (SaveData.Instance != null) {
            SaveData.Instance.OnDataLoaded -= Instance_OnDataLoaded;
        }
        if (Instance == this) {
			Instance = null;
		}
	}

	private void Instance_OnDataUpdated(object sender, EventArgs e) {
		LoadConfig();
	}

	/// <summary>
	/// Rebuilds the three dictionaries. Groups sit under "collections", collections sit in each
	/// group, and pieces sit under each collection's "pieces". Element 0 of each array is its key,
	/// so every loop starts at 1. A duplicate name replaces the earlier entry in collections or
	/// collectibles.
	/// </summary>
	private void LoadConfig() {
		DataArray mineDict = DataMgr.Instance.GetFileArray("mine");
		collectionGroups = new Dictionary<string, List<MiningCollection>>();
		collections = new Dictionary<string, MiningCollection>();
		collectibles = new Dictionary<string, MiningCollectible>();

		// Load collections into both a dict (for direct lookup) and a list (for easy iteration)
		DataArray collectionsMetaArr = mineDict.GetArrayWithTag("collections");
		for (int groupIdx = 1; groupIdx < collectionsMetaArr.GetNumNodes(); groupIdx++) {
			DataArray collectionGroupArr = collectionsMetaArr.GetArray(groupIdx);
			string collectionGroupKey = collectionGroupArr.GetString(0);
			collectionGroups[collectionGroupKey] = new List<MiningCollection>();

			for (int collectionIdx = 1; collectionIdx < collectionGroupArr.GetNumNodes(); collectionIdx++) {
				DataArray collectionArr = collectionGroupArr.GetArray(collectionIdx);
				MiningCollection collection = new MiningCollection(collectionArr);
				collection.group = collectionGroupKey;
				collectionGroups[collectionGroupKey].Add(collection);
				collections[collection.GetName()] = collection;

				// Load each collection's collectibles into a dict for fast lookup
				DataArray collectiblesIndexArr = collectionArr.GetArrayWithTag("pieces");
				for (int collectibleIdx = 1; collectibleIdx < collectiblesIndexArr.GetNumNodes(); collectibleIdx++) {
					DataArray collectibleMetaArr = collectiblesIndexArr.GetArray(collectibleIdx);
					MiningCollectible collectible = new MiningCollectible(collectibleMetaArr);
					collectible.group = collectionGroupKey;
					collectible.collection = collection;
					collection.AddCollectible(collectible);
					collectibles[collectible.GetName()] = collectible;
				}

				// Record the rewards for this group in their respective "has ever won this" dict
				switch (collection.GetRewardType()) {
					case MiningCollection.RewardType.kAccessory:
						accessoriesInCollections.Add(collection.GetReward());
						break;
					case MiningCollection.RewardType.kOutfit:
						outfitsInCollections.Add(collection.GetReward());
						break;
					case MiningCollection.RewardType.kFurniture:
						furnitureInCollections.Add(collection.GetReward());
						break;
				}
			}
		}
	}

	public bool IsOutfitInMine(string s) {
		return outfitsInCollections.Contains(s);
	}

	public bool IsAccessoryInMine(string s) {
		return accessoriesInCollections.Contains(s);
	}

	public bool IsFurnitureInMine(string s) {
		return furnitureInCollections.Contains(s);
	}

	/// <summary>
	/// Uses a weighted random
	/// </summary>
	public MiningCollectible GetRandomCollectible() {
		// Weighting has two levels. The rarity table maps a rarity to a weight, and each
		// collectible adds its rarity's weight (1 if unlisted) to a running total. With weights 5,
		// 5, 1 in iteration order, the totals are 5, 10, 11, and a draw of 10.5 picks the third
		// piece.
		Dictionary<int, float> rarityWeights = new Dictionary<int, float>();
		DataArray weightsArr = DataMgr.Instance.GetFileArray("mine").GetArrayWithTag("rarity");
		for (int i = 1; i < weightsArr.GetNumNodes(); i++) {
			rarityWeights[weightsArr.GetArray(i).GetInt(0)] = weightsArr.GetArray(i).GetTaggedFloat("weight");
		}

		List<float> weights = new List<float>();
		List<MiningCollectible> collectibles = new List<MiningCollectible>(this.collectibles.Values);
		float totalWeight = 0f;
		foreach (MiningCollectible collectible in collectibles) {
			float rarityWeight;
			if (!rarityWeights.TryGetValue(collectible.GetRarity(), out rarityWeight)) {
				rarityWeight = 1f; // Fallback
			}
			totalWeight += rarityWeight;
			weights.Add(totalWeight);
		}

		float sample = UnityEngine.Random.Range(0f, weights[weights.Count - 1]);
		int rewardIdx = 0;
		foreach (float weight in weights) {
			if (sample < weight) {
				return collectibles[rewardIdx];
			}
			rewardIdx++;
		}
		// Reached when the draw equals the full total, which Unity's float range allows.
		return collectibles[collectibles.Count - 1];
	}

	/// <summary>
	/// Add a number of pending mine collectibles to the mine queue
	/// </summary>
	public void AddPendingCollectibles(int count) {
		SaveData.Instance.GetPrivateData().GetLocalData().AddPendingMineCollectibles(count);
		// mine_queue_size mirrors the queue length after every change.
		SaveData.Instance.GetPrivateData().GetLocalData().SetValue("mine_queue_size", GetNumPendingCollectibles());
	}

	/// <summary>
	/// Remove one mine collectible from the queue, probably because someone just used it
	/// </summary>
	public void UsePendingCollectible() {
		SaveData.Instance.GetPrivateData().GetLocalData().RemovePendingMineCollectibles(1);
		SaveData.Instance.GetPrivateData().GetLocalData().SetValue("mine_queue_size", GetNumPendingCollectibles());
	}

	public int GetNumPendingCollectibles() {
		return SaveData.Instance.GetPrivateData().GetLocalData().GetNumPendingMineCollectibles();
	}

	public bool HasMinedToday() {
		int dayIdxNow = TimeMgr.Instance.GetCurrentDayIndex();
		// A missing mine_day_idx reads as 0.
		return SaveData.Instance.GetPrivateData().GetLocalData().GetValue("mine_day_idx", 0) == dayIdxNow;
	}

	public bool HasSecondaryMinedToday() {
		// After a day change this reads false, whatever the stored secondary flag says.
		return HasMinedToday() && !SaveData.Instance.GetPrivateData().GetLocalData().GetValue("mine_secondary_available", true);
	}

	public bool HasPaidForSecondaryMineAttempt() {
		// The paid flag counts only while today's secondary attempt is still unused.
		return !HasSecondaryMinedToday() &&
				SaveData.Instance.GetPrivateData().GetLocalData().GetValue("mine_secondary_paid", false);
	}

	/// <summary>
	/// Signify that a user has used their free daily mine attempt, and should not get any more today
	/// </summary>
	public void UseDailyMineAttempt() {
		// Storing today's index also resets the secondary attempt to available and unpaid.
		int dayIdxNow = TimeMgr.Instance.GetCurrentDayIndex();
        SaveData.Instance.GetPrivateData().GetLocalData().SetValue("mine_day_idx", dayIdxNow);
        SaveData.Instance.GetPrivateData().GetLocalData().SetValue("mine_available", false);
        SaveData.Instance.GetPrivateData().GetLocalData().SetValue("mine_secondary_available", true);
        SaveData.Instance.GetPrivateData().GetLocalData().SetValue("mine_secondary_paid", false);
    }

    /// <summary>
    /// Signify that a user has used all mine attempts for today, or at least locked them out
    /// </summary>
    public void UseDailyMineSecondaryAttempt() {
        SaveData.Instance.GetPrivateData().GetLocalData().SetValue("mine_secondary_available", false);
        // Clearing the paid flag means the payment is used up by this attempt.
        SaveData.Instance.GetPrivateData().GetLocalData().SetValue("mine_secondary_paid", false);
    }

    public void SetPaidForSecondaryMineAttempt() {
        SaveData.Instance.GetPrivateData().GetLocalData().SetValue("mine_secondary_paid", true);
    }
}
