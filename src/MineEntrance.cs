using System.Collections;
using UnityEngine;

/// <summary>
/// The mine entrance scene. Each time it shows it opens the ore brought out of the mine, one
/// MineReward each: it shows the reward's picture and awards it, and a new collectible that completes
/// its collection also awards the collection. EnterMine goes down into the mine while the day's run,
/// or a second one paid for, is left (Mine spends it); BuySecondAttempt pays for the second run.
/// </summary>
public class MineEntrance : MonoBehaviour
{
	public static MineEntrance Instance { get; private set; }

	const string kTutorialName = "mine_tutorial";

	public Texture2D failTex;
	public Texture2D currencyTex;
	public Texture2D premiumCurrencyTex;
	public GameObject ingredientAddedPrefab;

	public UITexture rewardIcon;
	public float rewardInterval = 1f;
	public int secondAttemptPrice = 5;

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	void OnEnable()
	{
		StartCoroutine(OpenPendingOre());
	}

	IEnumerator OpenPendingOre()
	{
		yield return null;

		// In the tutorial the first ore is sure to hold a collectible.
		bool tutorial = SaveData.Instance.GetPrivateData().GetLocalData().GetValue(kTutorialName, false);
		while (MiningMgr.Instance.GetNumPendingCollectibles() > 0)
		{
			MiningMgr.Instance.UsePendingCollectible();
			MineReward reward = new MineReward(tutorial);
			tutorial = false;

			if (rewardIcon)
				rewardIcon.mainTexture = reward.GetTexture();

			bool newCollectible = reward.RewardRequiresAction();
			BeatniksDebugMgr.Log("Ore opened: " + reward.GetRewardType() + " " + reward.GetRewardName());
			reward.Award(rewardIcon ? rewardIcon.transform : transform);

			if (newCollectible)
			{
				MiningCollection collection = MiningMgr.Instance.collectibles[reward.GetRewardName()].collection;
				if (collection.IsCollectionComplete())
					collection.Award();
			}

			yield return new WaitForSeconds(rewardInterval);
		}
	}

	public void EnterMine()
	{
		if (MiningMgr.Instance.HasMinedToday() && !MiningMgr.Instance.HasPaidForSecondaryMineAttempt())
		{
			BeatniksDebugMgr.Log("No mine run left today");
			return;
		}

		SceneMgr.Instance.GoToScene("mine");
	}

	public void BuySecondAttempt()
	{
		MiningMgr mgr = MiningMgr.Instance;
		if (!mgr.HasMinedToday() || mgr.HasSecondaryMinedToday() || mgr.HasPaidForSecondaryMineAttempt())
			return;

		if (InventoryMgr.Instance.GetPremiumCurrency() < secondAttemptPrice)
		{
			BeatniksDebugMgr.Log("Not enough premium currency for a second mine run");
			return;
		}

		InventoryMgr.Instance.SpendPremiumCurrency(secondAttemptPrice);
		mgr.SetPaidForSecondaryMineAttempt();
	}
}
