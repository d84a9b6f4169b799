/*
 * Holds the layout and runtime state of one platform: its position and scale, its links to the
 * previous and next platforms, and scoring flags. It can be bound to a live BouncePlatform object,
 * which supplies the width and receives jump events. The camera tests compare the platform's
 * height with the main orthographic camera's visible span plus a margin of one unit.
 */
using UnityEngine;

public class BouncePlatformData {
	public float mTime;
	public bool mPlatformOn = true;
	public BouncePlatformData mNextPlatform;
	public BouncePlatformData mPrevPlatform;
	public PlatformType mType;
	public PlatformPattern rhythmPattern;
	public bool mHasScored;
	public bool visible = true;

	public Vector3 position;
	public Vector3 scale;

	public AudioClip sfx;
	
	private BouncePlatform assignedPlatform;
	
	public void AssignPlatform( BouncePlatform p ) {
		this.assignedPlatform = p;
	}
	
	public BouncePlatform GetAssignedPlatform() {
		return this.assignedPlatform;
	}
	
	public bool BelowCamera() {
		return this.position.y < Camera.main.transform.position.y - Camera.main.orthographicSize - 1.0f;
	}
	
	public bool AboveCamera() {
		return this.position.y > Camera.main.transform.position.y + Camera.main.orthographicSize + 1.0f;
	}

	public void OnJumpedFrom()
	{
		if( this.assignedPlatform ) {
			this.assignedPlatform.OnJumpedFrom();
		}
	}
	
	public float GetYCoord() {
		return this.position.y;
	}

	/// <summary>
	/// The half-width comes from the assigned platform's localScale.x, or 1 if none is assigned,
	/// and Abs keeps mirrored scales positive. For example, x 2 with scale 3 gives a span from 0.5
	/// to 3.5.
	/// </summary>
	public float GetXMin()
	{
		return this.position.x - Mathf.Abs( 0.5f * ( this.assignedPlatform != null ? this.assignedPlatform.transform.localScale.x : 1.0f ) ); 
	}

	public float GetXMax()
	{
		return this.position.x + Mathf.Abs( 0.5f * ( this.assignedPlatform != null ? this.assignedPlatform.transform.localScale.x : 1.0f ) ); 
	}

	public bool HasScored()
	{
		return this.mHasScored;
	}

	public void Score() {
		this.mHasScored = true;
	}
}
