/*
 * Touch target that asks WhatThatSong to replay the sample on a confirmed touch; touch start and
 * cancel do nothing.
 */
using UnityEngine;

public class WhatThatSongRetry : Touchable
{
	public WhatThatSong wts;
	
	protected override void OnTouchStart()
	{
		// do nothing
	}
	
	protected override void OnTouchCancel()
	{
		// do nothing
	}
	
	protected override void OnTouchConfirm()
	{
		wts.RetryHit();
	}
}
