using UnityEngine;

/// <summary>
/// Scene object for one platform; its state lives in the assigned BouncePlatformData so pooled
/// objects can be reused.
/// </summary>
public abstract class BouncePlatform : MonoBehaviour {

	public Animator mAnimator;
	
	private BouncePlatformData data;

	public static event BouncePlayer.PlatformEventHandler OnPlatformCompleted;

	public SpriteRenderer sprite;

	public bool IsPlatformOn() {
		return data.mPlatformOn;
	}
	
	
	/// <summary>
	/// Raises the completion event on every call, for on and off alike; the manager's HasScored
	/// check stops double scoring.
	/// </summary>
	public void SetPlatformOn(bool b) {
		data.mPlatformOn = b;
		ApplyAnimation();
		if (OnPlatformCompleted != null)
			OnPlatformCompleted(this, new BouncePlayer.PlatformEventArgs(data));
	}
	
	/// <summary>
	/// Reads and writes the assigned data, so it throws before SetPlatformData.
	/// </summary>
	public float mTime { get {return data.mTime;} set {data.mTime = value;} }

	public virtual void OnJumpedFrom(){}
	
	void OnEnable() {
		// Reapplies the look whenever a pooled object is reactivated.
		ApplyAnimation();
	}
	
	protected virtual void ApplyAnimation() {
		
	}
	
	public void SetPlatformData(BouncePlatformData data) {
		//Save data
		this.data = data;
		
		//Set position and scale as appropriate
		this.transform.position = data.position;
		this.transform.localScale = data.scale;
		
		//Enable/disable
		this.gameObject.SetActive(data.visible);
		
		//Set the audio source clip idk if this really belongs here
		this.audio.clip = data.sfx;
		
		// Called last, after data, transform and clip are set, since subclasses may read them.
		ResetState();
	}
	
	
	/// <summary>
	/// Processes the touch.
	/// </summary>
	/// <param name="t">T.</param>
	public abstract void ProcessTouch(CustomTouch t);
	
	/// <summary>
	/// Null-safe form of IsPlatformOn for objects not yet given data.
	/// </summary>
	public bool GetPlatformOn() {
		if (data == null) return false;
		return data.mPlatformOn;
	}
	
	
	/// <summary>
	/// Sets the color tint of the platform sprite
	/// </summary>
	/// <param name="color">Color</param>
	public void SetColorTint(Color color)
	{
		sprite.color = color;
	}
	
	public abstract void ResetState();
	
	public float GetHeight() {
		// Fraction of screen height: 0 at the bottom edge, 1 at the top.
		return Camera.main.WorldToScreenPoint(transform.position).y / Screen.height;
	}
}
