/*
 * Shows a level number, swaps active and inactive art for reached levels, and highlights the
 * current level.
 */
using UnityEngine;

public class LevelMapLevelIcon : MonoBehaviour
{
	public TextMesh levelLabel;
	public GameObject	activeIcon;
	public GameObject	inactiveIcon;

	Animator		anim;

	public void SetLevel(int level)
	{
		anim = GetComponent<Animator>();

		levelLabel.text = level.ToString();

		if (level == XPMgr.Instance.GetCurrentBeatnikLevel())
			anim.Play("level_star_current_level");
	}

	public void SetActive(bool b)
	{
		activeIcon.SetActive(b);
		inactiveIcon.SetActive(!b);
	}
}
