/*
 * Touchable holding a creator category and creator reference; none of its three touch overrides
 * acts.
 */
using UnityEngine;

public class BeatnikCreatorButton : Touchable
{
	public BeatnikCreator.Category category;
	public BeatnikCreator creator;

	protected override void OnTouchStart ()
	{
	}
	
	protected override void OnTouchCancel ()
	{
	}
	
	protected override void OnTouchConfirm ()
	{
	}
}
