/*
 * Holds a reward icon's texture and type; LevelMap sets the type and reads it for layout.
 */
using UnityEngine;

public class LevelMapRewardIcon : MonoBehaviour
{
	public Renderer targetRenderer;

	[HideInInspector]
	public LevelRewardType rewardType;

	public void SetTexture(Texture2D tex)
	{
		if (targetRenderer)
			targetRenderer.material.mainTexture = tex;
	}
}
