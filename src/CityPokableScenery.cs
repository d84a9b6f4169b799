/*
 * On the first poke, switches every child SkinnedMaterial still on the Winter skin back to Default
 * and spawns a poof at each one, parented here. Later pokes do nothing.
 */
using UnityEngine;

public class CityPokableScenery : MonoBehaviour
{
	private bool hasBeenPoked;
	public GameObject poofPrefab;
	// Use this for initialization
	void Start ()
	{
		GetComponent<TouchableEvents>().Poked += CityPokableScenery_Poked;
	}
	
	void OnDestroy()
	{
		GetComponent<TouchableEvents>().Poked -= CityPokableScenery_Poked;
	}
	
	void CityPokableScenery_Poked (object sender, System.EventArgs e)
	{
		if( !hasBeenPoked )
		{
			foreach( SkinnedMaterial mat in GetComponentsInChildren<SkinnedMaterial>() )
			{
				if( mat.currentSkin == VisualSkins.Winter )
				{
					mat.SetSkin( VisualSkins.Default );
					GameObject o = Instantiate(poofPrefab) as GameObject;
					o.transform.parent = transform;
	  				o.transform.position = mat.transform.position;
				}
			}
			
			// Set even when no child was on Winter, so a later skin change is not undone by
			// another poke.
			hasBeenPoked = true;
		}
	}
}
