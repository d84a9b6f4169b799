/*
 * Shows a building, evolution or minigame reward: Configure activates only the object for the
 * given type and gives the same icon to both icon textures.
 */
using UnityEngine;

public class LevelUpUISpecialReward : LevelUpUIReward
{
	public GameObject evolutionObject;
	public UITexture evolutionIcon;

	public GameObject buildingObject;
	public UITexture buildingIcon;

	public GameObject minigameObject;
	
	public void Configure(LevelRewardType rewardType, Texture2D icon)
	{
		evolutionObject.SetActive(rewardType == LevelRewardType.kEvolution);
		buildingObject.SetActive(rewardType == LevelRewardType.kBuilding);
		minigameObject.SetActive(rewardType == LevelRewardType.kGame);
		
		evolutionIcon.mainTexture = icon;
		buildingIcon.mainTexture = icon;
	}
}
