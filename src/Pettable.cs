/*
 * Turns touches on this object into poke and pet signals. Update counts how long the object has
 * been selected, measures pointer movement each frame, and starts petting when the selected
 * pointer moves fast enough over it. Petting then ends after a pause in movement, or after the
 * finger has stayed lifted long enough. A touch confirmed quickly enough counts as a poke.
 * SetPetting keeps the state and fires the start and end events, and the touch callbacks also
 * switch camera movement off and on when stickySelection is set.
 */
using UnityEngine;

/// <summary>
/// Similar to touchable, but has a timer (0.25 sec) for poking before firing a petting event.
/// </summary>
public class Pettable : Touchable
{
	public event DefaultHandler OnPetStarted;
	public event DefaultHandler OnPetEnded;

	/// <summary>
	/// Seconds of selected time with no qualifying movement before petting ends, measured by
	/// petExpirationTimer.
	/// </summary>
	public float petCancelTime = 0.5f;
	/// <summary>
	/// A touch confirmed within this many seconds of its start counts as a poke.
	/// </summary>
	public float pokeCancelTime = 0.25f;
	public float petLiftFingerCancelTime = 0.5f;
	public float pokeDelayTime = 0.1f;		// For backwards compatibility.

	/// <summary>
	/// Per-frame pointer movement threshold in pixels at a 400-pixel-wide screen, scaled by the
	/// real width.
	/// </summary>
	public float minimumPetDistance = 11.0f;

	private Vector3 mousePos;

	/// <summary>
	/// Reset in OnTouchStart, so it measures the length of the current touch for the poke check.
	/// </summary>
	private float touchTimer = 0;
	private float petExpirationTimer = 0;
	private float petFingerLiftTimer = 0;

	private bool isPetting = false;

	public override void Update()
	{
		// petCancelTime timer
		if (IsSelected())
		{
			touchTimer += Time.deltaTime;

			petExpirationTimer += Time.deltaTime;
		}

		Vector3 newMousePos = Input.mousePosition;
		// Pointer movement in screen pixels since the previous frame, which makes the petting
		// threshold frame-rate dependent.
		Vector3 mouseVel = newMousePos - mousePos;
		mousePos = newMousePos;

		// Petting events - cancel on up.
		if (IsSelected() && IsMouseOver() && mouseVel.magnitude > minimumPetDistance * ((float)Screen.width/400.0f))
		{
			// Any qualifying stroke restarts both end timers, so petting lasts as long as the
			// strokes keep coming.
			petExpirationTimer = 0.0f;
			petFingerLiftTimer = 0.0f;
			SetPetting(true);
		}

		// resetting petting
		if (isPetting)
		{
			// Wait for petLiftFingerCancelTime, if lifted, cancel out of petting
			if (!IsSelected()) 
			{
				petFingerLiftTimer += Time.deltaTime;
				if (petFingerLiftTimer >= petLiftFingerCancelTime)
				{
					SetPetting(false);
				}
			}
			else
			{
				if (petExpirationTimer > petCancelTime)
				{
					SetPetting(false);
				}
			}
		}
	}

	void OnDisable()
	{
		SetPetting(false);
		OnMouseUp();
	}

	protected override void OnTouchStart()
	{
		touchTimer = 0;

		if (stickySelection && SceneMgr.Instance) {
			SceneMgr.Instance.GetCurrentScene ().cameraNavigator.DisableMovement (this);
		}
	}

	protected override void OnTouchCancel()
	{
		SetPetting(false);

		if (stickySelection && SceneMgr.Instance) {
			SceneMgr.Instance.GetCurrentScene ().cameraNavigator.EnableMovement (this);
		}	
	}

	protected override void OnTouchConfirm()
	{
		// A long hold is not a poke, for example a touch held 0.3 s with pokeCancelTime 0.25 s.
		if (touchTimer < pokeCancelTime)
		{
			OnPoked();
		}

		if (stickySelection && SceneMgr.Instance) {
			SceneMgr.Instance.GetCurrentScene ().cameraNavigator.EnableMovement (this);
		}
	}

	private void SetPetting(bool p)
	{
		// Repeated calls with the same value do nothing, so the events fire only on a real change.
		if (isPetting == p) return;

		isPetting = p;
		if (p)
		{
			OnPetStart();
		}
		else
		{
			OnPetEnd();
		}
	}

	protected virtual void OnPoked()
	{
	}

	protected virtual void OnPetStart()
	{
		if (OnPetStarted != null)
			OnPetStarted(null, null);
	}

	protected virtual void OnPetEnd()
	{
		if (OnPetEnded != null)
			OnPetEnded(null, null);
	}

	public virtual bool IsPetting()
	{
		return isPetting;
	}
}
