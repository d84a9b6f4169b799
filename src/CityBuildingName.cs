using UnityEngine;

// Callback and animation script for the billboards and other namings for the city
public class CityBuildingName : MonoBehaviour
{
	public Animator animator; // Animates the show'n tell of billboard
	public string animationName; // The specific one-shot trigger to use

	public TextMesh text; // This is our full object instance with token set

	public CityBuildingNameTrigger trigger; // Used to have a callback when we're done with showing a building's proper name

	public void SetToken( string token )
	{
		text.text = TextDataMgr.Instance.GetString( token );
	}
	
	/// <summary>
	/// Tells the trigger first, then destroys the object; this Destroy() hides Object.Destroy, so
	/// it is called with an argument.
	/// </summary>
	public void Destroy()
	{
		if( trigger )
		{
			trigger.NameDestroyed(); // we are no more! inform trigger
		}

		Destroy( gameObject );
	}
}
