/*
 * Base for level-up reward icons, tagged with the type used for sorting.
 */
using UnityEngine;

public abstract class LevelUpUIReward : MonoBehaviour
{
	[HideInInspector]
	public LevelRewardType rewardType;
}
