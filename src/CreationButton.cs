using UnityEngine;

// Represents an individual choice in the creation screen for creating a beatnik.
public class CreationButton : MonoBehaviour
{
	public BeatnikCreator.Category part; // the part we wish for this button to address in BeatnikCreator.cs

	public string partName; // This is the engine value of the part we want - same as set in beatnikCreator.cs

	public bool selected;	// Flag for clearing, etc.,

	private UIToggle uiToggle;

	void Start()
	{
		// Cache our toggle
		uiToggle = GetComponent<UIToggle>();
	}
	
	// Used by the UIToggle
	public void Toggle()
	{
		// If we're on, then select() otherwise if off, unselect();
		if ( uiToggle && uiToggle.value )
		{
			Select();
		}
		else
		{
			Unselect();
		}
	}
	
	// Select this specific one
	public void Select()
	{
		// not in use here b/c UIToggle handles the selction activity
	}

	public void Unselect()
	{
		// Change this interface element so it doesn't appear "ON"
		selected = false;
	}
	
	/// <summary>
	/// Empty, so a reset broadcast leaves selected and the toggle visuals as they are.
	/// </summary>
	public void Reset()
	{
	}
	
	// Simulate a click event, and tell this thing to interface with the character
	// with its preset value
	public void ToggleOn()
	{
		uiToggle.value = true;
		
		Clicked(); // Tell BeatnikCreator.cs what we've done
	}

	/// <summary>
	/// Alternates on the selected flag, not the toggle value, so the two can drift apart if only
	/// one is changed.
	/// </summary>
	public void Clicked()
	{
		// here we want to deselect if re-clicked on an item; and if not then prepare for that

		if ( selected == true ) // if was on then unselect
		{
			selected = false;

			BeatnikCreator.Instance.TurnOffPart( part );

			// Turn off a visual effect
			uiToggle.activeSprite.SetActive( false );
		}
		else // otherwise select!
		{
			selected = true;

			BeatnikCreator.Instance.SetPart( part, partName );
			
			BeatniksDebugMgr.Log("Changing "+part+" to "+partName, 0);

			// Turn on a visual effect
			uiToggle.activeSprite.SetActive( true );
		}
	}

	public string GetPartName()
	{
		return partName;
	}
}
