/*
 * Lets the player switch a platform on by dragging along its local axis, and drives an animation
 * clip by slide progress. ProcessTouch sets a raw progress value, and Update eases a smoothed copy
 * toward it and plays that as normalized time. A release below full progress lets the raw value
 * fall back to zero. ResetState syncs both values to the on/off state.
 */
using UnityEngine;

public class BounceSlidablePlatform : BouncePlatform {
	public Vector2 axis = new Vector2( 1, 0 );
	public string animName;
	
	/// <summary>
	/// maxX is never assigned, so the divisor maxX - minX is 0.5.
	/// </summary>
	private float minX = -0.5f, maxX;
	private bool clamped = true;
	private Vector3 initialContactPos = Vector3.zero;
	private bool beingTouched = false;
	private float slideProgress = 0;
	private float smoothedSlideProgress = 0;

	void Update () {
		float deltaProgress = slideProgress - smoothedSlideProgress;
		// The smoothed value moves toward slideProgress by at most 1.5·deltaTime per
		// frame.
		deltaProgress = deltaProgress < 0 ? Mathf.Max( deltaProgress, -1.5f * Time.deltaTime ) : Mathf.Min( deltaProgress, 1.5f * Time.deltaTime );
		smoothedSlideProgress += deltaProgress;

		// Capped at 0.99, likely so the clip's normalized time stays inside the clip instead of
		// looping.
		if( smoothedSlideProgress > 0.99f ) {
			smoothedSlideProgress = 0.99f;
		}

		// An unfinished slide that is let go slips back at 2 progress units per second until it
		// rests at 0.
		if( !beingTouched && !clamped ) {
			slideProgress -= 2 * Time.deltaTime;
			if( slideProgress < 0 ) {
				clamped = true;
				slideProgress = 0;
			}
		}

		if( this.mAnimator ) {
			this.mAnimator.Play( animName, 0, smoothedSlideProgress );
		}
	}
	
	public override void ProcessTouch( CustomTouch t )
	{
		if( t.phase == TouchPhase.Began || t.phase == TouchPhase.Moved || t.phase == TouchPhase.Stationary ) {

			Vector3 touchPos = Camera.main.ScreenToWorldPoint( t.position );
			touchPos.z = 0;

			Vector3 relativePos = this.transform.InverseTransformPoint( touchPos );

			// The first touch frame anchors the drag, so progress is measured from where the
			// finger landed, not from the platform centre.
			if( !beingTouched ) {
				initialContactPos = relativePos;
			}
			Vector3 deltaFromInitialContactPos = relativePos - initialContactPos;
			deltaFromInitialContactPos.z = 0;

			// Projection onto the axis in local space. Dragging 0.25 units along it gives 0.25 /
			// 0.5 = 0.5 progress.
			slideProgress = Vector3.Dot( deltaFromInitialContactPos, axis ) / ( maxX - minX );
			Vector3 crossFromAxis = deltaFromInitialContactPos - Vector3.Dot( deltaFromInitialContactPos, axis ) * new Vector3( axis.x, axis.y, 0 );
			float crossMagnitude = crossFromAxis.magnitude;
			float crossRatio = crossMagnitude / Vector3.Dot( deltaFromInitialContactPos, axis );

			// A drag that strays more than half as far sideways as along the axis counts as no
			// slide.
			if( Mathf.Abs( crossRatio ) > 0.5f ) {
				slideProgress = 0;
			}

			if( slideProgress <= 0 ) {
				clamped = true;
				slideProgress = 0;
			} else if( slideProgress >= 1 ) {
				clamped = true;
				// The sound plays only on the off-to-on transition, not on every frame held at
				// full progress.
				if( !IsPlatformOn() ) {
					AudioSource.PlayClipAtPoint( this.audio.clip, this.transform.position, this.audio.volume );
				}
				SetPlatformOn( true );
			} else {
				clamped = false;
			}

			// Once on, the platform stays fully slid no matter where the finger moves.
			if( slideProgress < 1 && IsPlatformOn() ) {
				slideProgress = 1;
			}

			this.beingTouched = true;
		} else {
			this.beingTouched = false;
		}
	}

	public override void ResetState()
	{
		if( this.IsPlatformOn() ) {
			this.slideProgress = 1;
		} else {
			this.slideProgress = 0;
		}
		this.smoothedSlideProgress = this.slideProgress;

		this.beingTouched = false;
		this.clamped = true;
		this.initialContactPos = Vector3.zero;
	}
}
