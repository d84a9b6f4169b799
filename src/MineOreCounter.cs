using UnityEngine;

/// <summary>
/// The HUD count of the ore found in this mine run.
/// </summary>
public class MineOreCounter : MonoBehaviour
{
	public UILabel countLabel;

	int count;

	void Start()
	{
		Show();
	}

	public void AddOre()
	{
		count++;
		Show();
	}

	void Show()
	{
		if (countLabel)
			countLabel.text = count.ToString();
	}
}
