/*
 * Shows the rewards granted at a level-up. A caller passes the level to Initialize, then Start
 * blocks toasts, builds one icon per visible reward for that level, and dims music and ambient
 * sound to 40 percent. PopulateWithIcons instantiates a prefab per reward type, configures it
 * through its subclass, sorts the icons and lays them out in one or two centred rows inside the
 * rectangle spanned by two marker transforms. Close lifts the toast block, restores the volumes
 * and reports back to the XP manager.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LevelUpUI : MonoBehaviour
{
	public Transform		topLeft;
	public Transform		bottomRight;
	public Transform		elementRoot;
	
	public UILabel			levelLabel;

	/// <summary>
	/// Indexed by the integer value of LevelRewardType, so each slot holds the prefab for that
	/// type; the prefab must carry the matching LevelUpUIReward subclass.
	/// </summary>
	[EnumAttribute(typeof(LevelRewardType))]
	public GameObject[]		levelRewardPrefabs;

	/// <summary>
	/// Indexed by reward count; counts at or beyond its length use a scale of 1.
	/// </summary>
	public float[]			scalePerCount;

	/// <summary>
	/// Captured in Start so Close can restore both volumes after the 40 percent dip.
	/// </summary>
	private float			initialBGMVolume;
	private float			initialAmbientVolume;
	
	private int				level;

	/// <summary>
	/// Must be called before Start, because Start reads level to choose which rewards to show.
	/// </summary>
	public void Initialize(int level)
	{
		this.level = level;
		levelLabel.text = level.ToString();
	}

	void Start()
	{
		HUDMgr.Instance.toastRoot.AddBlocker(gameObject);

		PopulateWithIcons();
		
		initialBGMVolume = AudioMgr.Instance.bgmSource.volume;
		initialAmbientVolume = AudioMgr.Instance.ambientSource.volume;
		
		AudioMgr.Instance.SetVolumes(initialBGMVolume * 0.4f, initialAmbientVolume * 0.4f);
	}

	void Update() 
	{
	}

	void PopulateWithIcons()
	{
		DataArray rewardArray = XPMgr.Instance.GetLevelRewardArray(level);
		
		if(rewardArray == null)
			return;

		List<LevelUpUIReward> rewards = new List<LevelUpUIReward>();

		// Starts at node 1, so node 0 of the reward array is never treated as a reward.
		for(int i = 1; i < rewardArray.GetNumNodes(); ++i)	
		{
			DataArray rewardNode = rewardArray.GetArray(i);			
			// Nodes without a visible tag count as visible.
			bool visible = rewardNode.GetTaggedBool("visible", true);
			
			if(!visible)
				continue;
			
			LevelRewardType rewardType;
			Texture2D icon;
			TaskReward reward;
			LevelReward.GetRewardInfo(rewardNode, true, out icon, out rewardType, out reward);
					
			GameObject prefab = Instantiate(levelRewardPrefabs[(int)rewardType]) as GameObject;
			LevelUpUIReward rewardScript = prefab.GetComponent<LevelUpUIReward>();
			rewardScript.rewardType = rewardType;
			prefab.transform.parent = transform;
			rewards.Add(rewardScript);

			// Each branch casts to the subclass expected on that type's prefab and to the matching
			// TaskReward subtype; with `as`, a mismatch gives null, which the Configure call then
			// dereferences.
			switch(rewardType)
			{
				// special 
				case LevelRewardType.kEvolution:
				case LevelRewardType.kGame:
				case LevelRewardType.kBuilding:
				{
					LevelUpUISpecialReward specialReward = rewardScript as LevelUpUISpecialReward;
					
					specialReward.Configure(rewardType, icon);
					break;
				}
				
				// currencies 
				case LevelRewardType.kCurrency:
				{
					LevelUpUICurrencyReward currencyReward = rewardScript as LevelUpUICurrencyReward;

					currencyReward.Configure(CurrencyType.kNormal, (reward as CurrencyTaskReward).currency);
					break;
				}
				case LevelRewardType.kPremiumCurrency:
				{
					LevelUpUICurrencyReward currencyReward = rewardScript as LevelUpUICurrencyReward;
				
					currencyReward.Configure(CurrencyType.kPremium, (reward as PremiumCurrencyTaskReward).currency);
					break;
				}
				
				// item drops 
				case LevelRewardType.kGeneric:
				case LevelRewardType.kRecipeUnlock:
				case LevelRewardType.kIngredientUnlock:
				case LevelRewardType.kFoodUnlock:
				case LevelRewardType.kAccessoryUnlock:
				case LevelRewardType.kFurnitureUnlock:
				case LevelRewardType.kOutfitUnlock:
				{
					LevelUpUIItemReward itemReward = rewardScript as LevelUpUIItemReward;
					
					itemReward.Configure(icon);
					break;
				}
				
				// music buff 
				case LevelRewardType.kMusicBuff:
				{
					LevelUpUIMusicBuffReward musicBuffReward = rewardScript as LevelUpUIMusicBuffReward;
					
					musicBuffReward.Configure((reward as ProfileFloatTaskReward).value);
					break;
				}
			}
		}

		// Sorting before layout puts the more prominent types in the earliest slots, which fill
		// the top row first.
		rewards.Sort(RewardSort);

		// The rect's origin is its lower-left corner (x from topLeft, y from bottomRight), so
		// normalized y 0 is the bottom edge.
		Rect rewardsRect = new Rect(topLeft.position.x, bottomRight.position.y, bottomRight.position.x - topLeft.position.x, topLeft.position.y - bottomRight.position.y);

		int oneRowCount = 0;
		int twoRowTopCount = 0;
		int twoRowBottomCount = 0;
		
		// Up to three rewards share one middle row; more split with any odd one on top, e.g. 5
		// gives 3 on top and 2 below.
		if(rewards.Count <= 3)
		{
			oneRowCount = rewards.Count;
		}
		else
		{
			twoRowTopCount = Mathf.CeilToInt(rewards.Count / 2.0f);
			twoRowBottomCount = rewards.Count - twoRowTopCount;
		}
		
		float scale;
		
		// For example, with five entries and four rewards the scale is scalePerCount[4]; with four
		// entries it is 1.
		if(scalePerCount.Length <= rewards.Count)
			scale = 1.0f;
		else
			scale = scalePerCount[rewards.Count];

		int rewardIndex = 0;
		foreach(LevelUpUIReward reward in rewards)
		{
			if(oneRowCount > 0)
			{
				// Each reward sits at the centre of an equal slot: with 3 in a row, x is 1/6, 3/6
				// and 5/6.
				reward.transform.position = rewardsRect.NormalizedToPoint(new Vector2((2 * rewardIndex + 1) / (oneRowCount * 2.0f), 0.5f));
			}
			else if(rewardIndex < twoRowTopCount)
			{
				reward.transform.position = rewardsRect.NormalizedToPoint(new Vector2((2 * rewardIndex + 1) / (twoRowTopCount * 2.0f), 0.75f));
			}
			else
			{
				int twoRowRewardIndex = rewardIndex - twoRowTopCount;
			
				reward.transform.position = rewardsRect.NormalizedToPoint(new Vector2((2 * twoRowRewardIndex + 1) / (twoRowBottomCount * 2.0f), 0.25f));
			}
			
			reward.transform.localScale = new Vector3(scale, scale, scale);
			
			// Passing false keeps the local position and scale produced under this transform
			// rather than the world position, so they now apply relative to elementRoot.
			reward.transform.SetParent(elementRoot, false);				
			rewardIndex++;
		}
	}
	
	/// <summary>
	/// Ranks building, evolution, game, premium currency, currency, then generic; every other type
	/// sorts after these and compares equal to the rest.
	/// </summary>
	protected int RewardSort(LevelUpUIReward r1, LevelUpUIReward r2)
	{
		if(r1.rewardType == r2.rewardType)
			return 0;
			
		if(r1.rewardType == LevelRewardType.kBuilding)
			return -1;
		
		if(r2.rewardType == LevelRewardType.kBuilding)
			return 1;

		if(r1.rewardType == LevelRewardType.kEvolution)
			return -1;
			
		if(r2.rewardType == LevelRewardType.kEvolution)
			return 1;

		if(r1.rewardType == LevelRewardType.kGame)
			return -1;
			
		if(r2.rewardType == LevelRewardType.kGame)
			return 1;

		if(r1.rewardType == LevelRewardType.kPremiumCurrency)
			return -1;
			
		if(r2.rewardType == LevelRewardType.kPremiumCurrency)
			return 1;

		if(r1.rewardType == LevelRewardType.kCurrency)
			return -1;
			
		if(r2.rewardType == LevelRewardType.kCurrency)
			return 1;

		if(r1.rewardType == LevelRewardType.kGeneric)
			return -1;
			
		if(r2.rewardType == LevelRewardType.kGeneric)
			return 1;
		
		
		return 0;
	}
	
	/// <summary>
	/// Destroy only takes effect at the end of the frame, so the calls after it still run.
	/// </summary>
	public void Close()
	{
		HUDMgr.Instance.toastRoot.RemoveBlocker(gameObject);
 		Destroy(gameObject);
		XPMgr.Instance.LevelUpUIDestroyed();
  		
  		AudioMgr.Instance.SetVolumes(initialBGMVolume, initialAmbientVolume);
  	}
}
