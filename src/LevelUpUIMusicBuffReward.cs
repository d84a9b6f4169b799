/*
 * Shows a music buff reward, putting the amount into the localized string's %0 placeholder.
 */
using UnityEngine;

public class LevelUpUIMusicBuffReward : LevelUpUIReward
{
	public UILabel buffLabel;
	public string musicBuffToken = "music_buff_level_up";

	public void Configure(float buffAmount)
	{
		buffLabel.text = TextDataMgr.Instance.GetString(musicBuffToken).Replace("%0", buffAmount.ToString());
	}
}
