/*
 * Shows a single item reward by setting its icon texture.
 */
using UnityEngine;

public class LevelUpUIItemReward : LevelUpUIReward
{
	public UITexture texIcon;

	public void Configure(Texture2D tex)
	{
		texIcon.mainTexture = tex;
	}
}
