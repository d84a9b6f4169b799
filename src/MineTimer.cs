using UnityEngine;

/// <summary>
/// The mine run's timer on the HUD: a main bar with the seconds left, and the music bonus bar,
/// whose music sign shows while music plays.
/// </summary>
public class MineTimer : MonoBehaviour
{
	public UIProgressBar mainBar;
	public UILabel mainLabel;
	public UIProgressBar auxBar;
	public GameObject musicOnSign;

	public void MusicOn()
	{
		if (musicOnSign)
			musicOnSign.SetActive(true);
	}

	public void MusicOff()
	{
		if (musicOnSign)
			musicOnSign.SetActive(false);
	}

	public void SetMainTime(float remaining, float max)
	{
		if (mainBar)
			mainBar.value = Fraction(remaining, max);
		if (mainLabel)
			mainLabel.text = Mathf.CeilToInt(Mathf.Max(remaining, 0f)).ToString();
	}

	public void SetAuxTime(float remaining, float max)
	{
		if (auxBar)
			auxBar.value = Fraction(remaining, max);
	}

	static float Fraction(float remaining, float max)
	{
		return max > 0f ? Mathf.Clamp01(remaining / max) : 0f;
	}
}
