using UnityEngine;

// A UI button that asks the beatnik creator to pick random parts
public class RandomizeSelectionButton : MonoBehaviour
{
	/// <summary>
	/// Plays the click here; the creator then asks each row to randomize.
	/// </summary>
	public void RandomizeSelections()
	{
		HUDMgr.Instance.PlayClickOn();
		BeatnikCreator.Instance.RandomizeSelections();
	}
}
