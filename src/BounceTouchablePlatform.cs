/*
 * A touch that begins on this platform switches it on and plays its clip once, and the animator's
 * "on" flag mirrors the state.
 */
using UnityEngine;

public class BounceTouchablePlatform : BouncePlatform {
	public override void ProcessTouch( CustomTouch t ) {
		if( t.phase == TouchPhase.Began ) {
			if( !this.GetPlatformOn() ) {
				this.SetPlatformOn( true );
				AudioSource.PlayClipAtPoint( this.audio.clip, this.transform.position, this.audio.volume );
			}
		}
		
	}
	
	protected override void ApplyAnimation() {
		if( this.mAnimator ) {
			this.mAnimator.SetBool( "on", this.GetPlatformOn() );
		}
	}

	public override void ResetState()
	{
	}
}
