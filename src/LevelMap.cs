/*
 * Builds a horizontal level map when the scene starts: one icon per level up to the XP level cap,
 * alternating above and below a centre line, path pieces into levels already reached, reward icons
 * in rows beside each level, and a posed snapshot of the character at level 1 and at each
 * evolution it has made. XPMgr supplies every level's data. Reward icons are first created and
 * counted, then placed in a second pass, because row sizes depend on the totals. Finally the scene
 * camera moves over the current level.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelMap : MonoBehaviour
{
	public float levelHorizontalSeparation;
	public float levelVerticalSeparation;
	/// <summary>
	/// Whether level 1 sits above the centre line; later levels alternate from it.
	/// </summary>
	public bool startUp;
	public float levelToRewardVerticalSeparation;
	public float rewardVerticalSeparation;
	public float rewardHorizontalSeparation;
	public float specialRewardHorizontalSeparation;
	public float snapshotVerticalSeparation;

	public Transform iconRoot;

	/// <summary>
	/// Indexed by LevelRewardType cast to int, so the order must follow that enum.
	/// </summary>
	[EnumAttribute(typeof(LevelRewardType))]
	public GameObject[] levelMapRewardPrefabs;
	public GameObject levelMapLevelPrefab;
	public GameObject upPath;
	public GameObject downPath;
	public GameObject statsPrefab;

	[HeaderAttribute("Snapshots")]
	public GameObject snapshotPrefab;
	public float snapshotZ;
	public float zanyTilt;

	[System.Serializable]
	public class SnapshotData
	{
		public float normalizedFrame;
		public string anim;
	}

	/// <summary>
	/// Indexed by BeatnikParts cast to int; a part with no entry keeps the snapshot's own animation
	/// defaults.
	/// </summary>
	[EnumAttribute(typeof(BeatnikParts))]
	public SnapshotData[] snapshotData;

	void Start()
	{
		if (!XPMgr.Instance)
			return;

		HUDMgr.Instance.CreateSceneUI(this.statsPrefab);

		float previousX = 0;

		for (int i = 1; i <= XPMgr.Instance.GetLevelCap(); ++i)
		{
			// With startUp true, level 1 is up, level 2 down, level 3 up.
			bool up = startUp ^ (i % 2 == 0);
			DataArray levelData = XPMgr.Instance.GetLevelRewardArray(i);

			float x = iconRoot.position.x + levelHorizontalSeparation * (i - 1);
			// Half the separation each way, so an up icon and a down icon are one full separation
			// apart.
			float y = iconRoot.position.y + (up ? 1 : -1) * levelVerticalSeparation / 2;

			GameObject levelIcon = Instantiate(levelMapLevelPrefab) as GameObject;
			levelIcon.transform.parent = this.transform;
			levelIcon.transform.position = new Vector3(x, y, 0);
			LevelMapLevelIcon icon = levelIcon.GetComponent<LevelMapLevelIcon>();
			icon.SetLevel(i);
			icon.SetActive(XPMgr.Instance.GetCurrentBeatnikLevel() >= i);

			// Drawn only into levels already reached, centred between this icon and the previous
			// one on the centre line; level 1 has no predecessor.
			if (XPMgr.Instance.GetCurrentBeatnikLevel() >= i && i > 1)
			{
				GameObject path = up ? upPath : downPath;
				GameObject p = Instantiate(path) as GameObject;
				p.transform.parent = this.transform;
				p.transform.position = new Vector3((x + previousX) / 2, iconRoot.position.y, 0);
			}

			previousX = x;

			List<LevelMapRewardIcon> rewardIcons = new List<LevelMapRewardIcon>();
			int numGenericRewards = 0;
			int numSpecialRewards = 0;

			bool hasSnapshot = false;
			// kNumBodyParts serves as the no-part value, which level 1's snapshot always uses.
			BeatnikParts snapshotPart = BeatnikParts.kNumBodyParts;
			if (i == 1)
				hasSnapshot = true;

			if (levelData != null)
			{
				// Rewards are read from node 1 on; node 0 is not treated as a reward.
				for (int j = 1; j < levelData.GetNumNodes(); ++j)
				{
					DataArray reward = levelData.GetArray(j);

					bool visible = reward.GetTaggedBool("visible", true);

					if (!visible)
						continue;

					LevelRewardType rewardType;
					Texture2D rewardTexture;
					TaskReward taskVersion;
					LevelReward.GetRewardInfo(reward, false, out rewardTexture, out rewardType, out taskVersion);

					GameObject rewardIconObj = Instantiate(levelMapRewardPrefabs[(int)rewardType]) as GameObject;
					LevelMapRewardIcon rewardIcon = rewardIconObj.GetComponent<LevelMapRewardIcon>();
					rewardIcon.SetTexture(rewardTexture);
					rewardIcon.rewardType = rewardType;

					if (IsRewardGeneric(rewardType))
						++numGenericRewards;
					else
						++numSpecialRewards;

					rewardIcons.Add(rewardIcon);

					// The evolved part decides the snapshot; if a level lists several evolutions,
					// the last one wins.
					if (rewardType == LevelRewardType.kEvolution)
					{
						hasSnapshot = true;
						snapshotPart = (BeatnikParts)reward.GetArray(0).GetInt(1);	
					}
				}
			}

			// Shown for the no-part case or once that part has evolved, further from the centre
			// line on the icon's side, tilted randomly within plus or minus zanyTilt degrees.
			if (hasSnapshot && 
				(snapshotPart == BeatnikParts.kNumBodyParts || EvolutionMgr.Instance.HasCurrentBeatnikEvolvedPart(snapshotPart)))
			{
				GameObject snapShot = Instantiate(snapshotPrefab) as GameObject;
				snapShot.transform.parent = this.transform;
				snapShot.transform.position = new Vector3(x, y + (up ? 1 : -1) * snapshotVerticalSeparation, snapshotZ);
				snapShot.transform.rotation = Quaternion.Euler(0, 0, Random.Range(-zanyTilt, zanyTilt)) * snapShot.transform.rotation;
				
				LevelMapBeatnikSnapshot snap = snapShot.GetComponentInChildren<LevelMapBeatnikSnapshot>();
				snap.part = snapshotPart;

				if (snapshotData.Length > (int)snapshotPart)
				{
					SnapshotData data = snapshotData[(int)snapshotPart];
					snap.animName = data.anim;
					snap.animNormalizedFrame = data.normalizedFrame;
				}
			}

			// Levels without data keep their icon, path and snapshot but get no reward layout.
			if (levelData == null)
				continue;

			int currentGenericReward = 0;
			int currentSpecialReward = 0;

			// Rows of three, rounded up: 7 generic rewards give 3 rows.
			int numGenericRows = numGenericRewards == 0 ? 0 : (numGenericRewards - 1) / 3 + 1;
			foreach (LevelMapRewardIcon rewardIcon in rewardIcons)
			{
				bool isGeneric = IsRewardGeneric(rewardIcon.rewardType);

				int column;
				int row;
				int max;

				if (isGeneric)
				{
					// Exactly four generic rewards form a 2 by 2 grid instead of 3 plus 1;
					// numGenericRows is 2 either way.
					if (numGenericRewards == 4)
					{
						column = currentGenericReward % 2;
						row = currentGenericReward / 2;
						max = 2;
					}
					else
					{
						column = currentGenericReward % 3;
						row = currentGenericReward / 3;
						// Only the last row can be short: with 7 rewards, row 2 holds (6 % 3) + 1
						// = 1 icon.
						max = row == numGenericRows - 1 ? ((numGenericRewards - 1) % 3) + 1 : 3;
					}
				}
				else
				{
					// All special rewards share one row after the generic rows and never wrap.
					row = numGenericRows;
					column = currentSpecialReward;
					max = numSpecialRewards;
				}

				float verticalOffset = levelToRewardVerticalSeparation + row * rewardVerticalSeparation;
				// Centres each row on the level: with max 3, columns 0, 1, 2 give -1, 0, 1; with
				// max 2, -0.5 and 0.5, before scaling.
				float horizontalOffset = (float)(column - (max - 1) / 2.0f);

				if (isGeneric)
				{
					currentGenericReward++;
					horizontalOffset *= rewardHorizontalSeparation;
				}
				else
				{
					currentSpecialReward++;
					horizontalOffset *= specialRewardHorizontalSeparation;
				}

				rewardIcon.transform.parent = this.transform;
				// Rewards go the opposite way from the snapshot, toward the centre line.
				rewardIcon.transform.position = new Vector3(x + horizontalOffset, y + (up ? -1 : 1) * verticalOffset, 0);
			}
		}

		Vector3 cameraPos = GetComponent<Scene>().sceneCam.transform.position;
		// Same x formula as the icons, so the current level is centred.
		cameraPos.x = iconRoot.position.x + levelHorizontalSeparation * (XPMgr.Instance.GetCurrentBeatnikLevel() - 1);
		GetComponent<Scene>().sceneCam.transform.position = cameraPos;
	}

	/// <summary>
	/// These eight types fill the three-wide grid; any other type, such as kEvolution, goes in the
	/// special row.
	/// </summary>
	bool IsRewardGeneric(LevelRewardType rewardType)
	{
		bool generic =
			rewardType == LevelRewardType.kAccessory ||
			rewardType == LevelRewardType.kCurrency ||
			rewardType == LevelRewardType.kPremiumCurrency ||
			rewardType == LevelRewardType.kAccessoryUnlock ||
			rewardType == LevelRewardType.kFoodUnlock ||
			rewardType == LevelRewardType.kFurnitureUnlock ||
			rewardType == LevelRewardType.kIngredientUnlock ||
			rewardType == LevelRewardType.kRecipeUnlock;

		return generic;
	}
}
