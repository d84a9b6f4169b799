using UnityEngine;

// Handler for a row of Creation buttons to help optimize
// state behaviors for showing and hiding rows
public class CreationButtonRow : MonoBehaviour
{
	public CreationButton[] buttons; // The buttons we have to contend with
	
	public BeatnikCreator.Category partType; // Enum listing in beatnikCreator so we have a type with this row of buttons, and can send type-specifc envents

	/// <summary>
	/// Needs BeatnikCreator.Instance, which the creator sets in Awake. These handlers are never
	/// removed.
	/// </summary>
	void Start()
	{
		// connect to the beatnieCreator and have its Reset and Randomize events toggle these callbacks
		BeatnikCreator.Instance.OnButtonsReset += Instance_OnButtonsReset;
		BeatnikCreator.Instance.OnSelectionRandomize += Instance_OnSelectionRandomize;
	}
	
	private void Instance_OnButtonsReset( object sender )
	{
		ResetButtons();
	}
	private void Instance_OnSelectionRandomize( object sender )
	{
		RandomizeSelection();
	}

	public void ResetButtons()
	{
		for( int ii = 0; ii < buttons.Length; ++ii )
		{
			buttons[ii].Reset();
		}
	}

	/// <summary>
	/// Picks a single random button; if it is already selected nothing changes, so a row is never
	/// cleared by this.
	/// </summary>
	public void RandomizeSelection()
	{
		// The int overload of Random.Range excludes the upper bound, giving an index from 0 to
		// Length-1.
		int selection = Random.Range( 0, buttons.Length );

		// Don't re-press a selected item
		if( buttons[selection].selected == false ) buttons[selection].ToggleOn();
	}


}
