using UnityEngine;
using System.Collections;

/// <summary>
/// Which parts show depends on three states: locked, unlocked but not built (unwitnessed), and
/// built.
/// </summary>
[RequireComponent(typeof(Unlockable))]
public class CityBuilding : MonoBehaviour
{
	private Unlockable u; // reference to the unlockable script on us

	public Animator animator; // the animator that drives the unlocking
	public string buildAnim; // the one-shot build animation name

	public GameObject inProgressBuilding; // Object that is the destroyed or idle state of the building.
										  //	If allthe way locked, then this one doesn't even appear.
										  //	If unlocked but not built, then animates in its ready state
										  //	If unlocked and built, then this one disappears and the animator is what handles the destruction on unlock

	public Animator inProgressAnimator; // In case the inProgress building needs to do something
	//	For instance; it will need to destroy itself leaving just the built building behind
	public string inProgressIdle;
	public string inProgressDestroy;
	
	public string onDeckValue; // This is the beatnik setting that lets us know that it's time to animate this stuff. If we're currently unlocked then it begins in that state also and not ondeck.

	public GameObject buildButtonPrefab; // holder for instance of buildButton
	private CityBuildButton buildButton; // instance of object made from buildButtonPrefab clicked for a showing one
	public GameObject buildButtonTrans; // transform to attach the buildButton to once it's been created (some buildings are offset oddly in pieces and we need to account for that in preparing a button)

	public AudioClip buildSound;

	public string buildingName;
	
	void Start()
	{
		// Lock ourselves and listen for state change in subject Unlockable setting
		// This would potentially unlock us if we're already unlocked so process our setting
		u = GetComponent<Unlockable>();

		// Lock turns off this whole GameObject, so this component's Update and coroutines stop
		// until it is turned on again.
		if( u.IsUnlocked() == false ) Lock();

		// Check to see if we've already done our work on this safe file
		if( u.IsUnlocked() )
		{
			if( u.HasUnlockBeenWitnessed() == false )
			{
				Lock();
				CreateBuildButton();
				buildButton.PrepareForBuild();
			}
		}


		// Check to see if we're ready to deck ourselves as "off" and in the vacant lot, or "on" as in getting around and specci
		if( u.IsUnlocked() == false || u.HasUnlockBeenWitnessed() == false )
		{
			if( SaveData.Instance )
			{
				if( SaveData.Instance.GetPrivateData().GetLocalData().GetValue( onDeckValue, false ) || u.IsUnlocked() ) // if our deck value says yo such as true or we're already unlocked (because we can BE unlocked without on-deck I think - such as with the claw which we tag on-deck except when provisioned as a reward...
				{
					inProgressBuilding.SetActive( true );
					if( inProgressAnimator )
					{
						inProgressAnimator.Play( inProgressIdle );
					}
					
					// we're in position where the building still needs to be built
					if( u.IsUnlocked() )
					{
						// show the button - we're in correct mode
						CreateBuildButton();
						buildButton.PrepareForBuild();
					}
				}
				else
				{
					inProgressBuilding.SetActive( false ); // tuck us away, the building is so not ready LOL. we got a whole lot of not.
				}
			}
		}

		// Set handlers so we will be able to process the change when the focus changes from within the mechanics of the game
		u.OnUnlocked += u_OnUnlocked;
		u.OnLocked += u_OnLocked;
	}

	void OnDestroy()
	{
		// If Start never ran, u is unset and there are no handlers to remove.
		if( !u ) return;
		// Stop listening for changes to this lockable
		u.OnUnlocked -= u_OnUnlocked;
		u.OnLocked -= u_OnLocked;
	}
	
	private void u_OnLocked( object sender, System.EventArgs e )
	{
		// Lock the Game Object
		Lock();
	}
	private void u_OnUnlocked( object sender, System.EventArgs e )
	{
		inProgressBuilding.SetActive( true );
		// Prepare to (and immediately) build
		CreateBuildButton();
		buildButton.PrepareForBuild();
	}

	/// <summary>
	/// Marking the unlock witnessed and writing the _built flag makes later loads start out built.
	/// </summary>
	void Unlock()
	{
		inProgressBuilding.SetActive( true );
		gameObject.SetActive( true );
		
		// Extra fun
		audio.PlayOneShot( buildSound );

		// Animate the final building
		animator.Play(buildAnim);
	
		// Dial this level back down again so we don't go unlocking another from zone trigger builder/unbuilder
		u.WitnessedUnlock();

		// Animate the destroy animation for inProgress building
		if( inProgressAnimator )
		{
			inProgressAnimator.Play(inProgressDestroy);
		}

		// mark it as entirely built and ready to use for interactivety that was built (is in buildings array and has a scene named as such)
		SaveData.Instance.GetPrivateData().GetLocalData().SetValue( buildingName + "_built", true );

		StartCoroutine(WaitForBuildComplete());
	}

	/// <summary>
	/// First waits for the build state to be entered, then for it to end; if buildAnim never plays,
	/// this waits forever.
	/// </summary>
	IEnumerator WaitForBuildComplete()
	{
		// Wait for the right animation to start
		while( animator.GetCurrentAnimatorStateInfo( 0 ).IsName( buildAnim ) == false )
		{
			yield return null;
		}

		// Wait for it to finish
		while( animator.GetCurrentAnimatorStateInfo( 0 ).IsName( buildAnim ) == true )
		{
			yield return null;
		}

		// Call an attached trigger for this thing to get a name ready for us
		CityBuildingNameTrigger t = GetComponent<CityBuildingNameTrigger>();
		if( t )
		{
			t.ForceTrigger();
		}
	}

	void Lock()
	{
		gameObject.SetActive( false ); // we destroy or ennumber the corresponding button adornemnets
	}
	
	/// <summary>
	/// Only one button per building; also points the city's zoom-out at this button.
	/// </summary>
	void CreateBuildButton()
	{
		// Handle state where we haven't cleared our button
		if( buildButton ) return;

		GameObject buildButtonInstance = Instantiate( buildButtonPrefab ) as GameObject;
		buildButtonInstance.transform.parent = buildButtonTrans.transform;
		buildButtonInstance.transform.localPosition = Vector3.zero;
		buildButton = buildButtonInstance.GetComponent<CityBuildButton>();
		buildButton.building = this;

		// tell the current scene to set camera interactivity to target here
		SceneMgr.Instance.GetCurrentScene().GetComponent<City>().SetZoomOutTrans( buildButtonTrans.transform );
	}

	/// <summary>
	/// Does nothing once the unlock has been witnessed, so a second tap cannot build twice.
	/// </summary>
	public void Build()
	{
		// if we are not considered built yet then do so
		if( u.HasUnlockBeenWitnessed() == false )
		{
			// got to clear the button so we don't get confused later with unlocking and the entire unlock chain being broken by becoming witnessed. WE should become locked really quickly thereafter.
			if( buildButton )
			{
				Destroy( buildButton.gameObject ); buildButton = null;
			}

			Unlock();
		}
	}

	// for tokens and debug
	public void ForceUnlock()
	{
		UnlockMgr.Instance.Unlock( GetComponent<Unlockable>().unlockName );
	}
	
	public string GetSceneName()
	{
		DataArray building_arr = DataMgr.Instance.GetFileArray("buildings");
		DataArray parameter_arr = building_arr.GetArrayWithTag(buildingName);
		// Falls back to buildingName when no scene tag is set.
		return parameter_arr.GetTaggedString("scene", buildingName); // Represents next scene to net to from the building interior OR the building itself, unfotunatley. Cfg accordingly.
	}
}
