/*
 * Holds shared prefab references in a static Instance set on Awake, then raises OnInstanceSet so
 * listeners learn the instance exists.
 */
using UnityEngine;

public class SharedResources : MonoBehaviour
{
	public static SharedResources Instance { get; private set; }
	
	public GameObject beatnikPrefab;
	
	public GameObject levelUpPopup;
	public GameObject genreRewardPopup;
	
	public static event DefaultHandler OnInstanceSet;

	void Awake()
	{
		Instance = this;
		
		if(OnInstanceSet != null) OnInstanceSet(this, null);
	}
}
