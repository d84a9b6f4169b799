using UnityEngine;

// A UI button needs to get to the beatnik creator
public class StartCreationButton : MonoBehaviour
{
	/// <summary>
	/// Needs the creator's Start to have run already, or Instance is null here.
	/// </summary>
	void Start()
	{
		BeatnikCreator.Instance.SetStartButton( GetComponent<UIButton>() );
	}

	public void CreateButtonHit()
	{
		if( BeatnikCreator.Instance != null )
		{
			BeatnikCreator.Instance.CreateButtonHit();
		}
	}
}
