/*
 * Confirmed touches start beatnik creation through the creator, which ignores them until all three
 * parts are chosen.
 */
using UnityEngine;

public class BeatnikCreatorCreateButton : Touchable
{
	public BeatnikCreator creator;

	protected override void OnTouchStart ()
	{
	}
	
	protected override void OnTouchCancel ()
	{
	}
	
	protected override void OnTouchConfirm ()
	{
		creator.CreateButtonHit();
	}
}
