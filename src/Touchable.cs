using UnityEngine;

/// <summary>
/// Base for pressable objects. Only one Touchable is selected at a time, tracked in a shared
/// static; subclasses get start, cancel and confirm callbacks.
/// </summary>
public abstract class Touchable : MonoBehaviour {
	private bool selected = false;
	private bool isMouseOver = false;
	private Vector3 touchPos;
	private bool hasNavCam = false;

	/* This will determine whose OnMouse events gets called when there's multiple
	Touchables overlapping each other. Higher numbers will get priority. */
	public int priority = 0;
	// Will this Touchable remain selected after releasing the mouse?
	public bool stickySelection = false;
	/* Force this Touchable to respond to a Focus change
	Necessary if the parent Touchable is the one that has the Focusable component */
	public bool forceParentFocusable = false;

	static private Touchable currentTouchable = null;
	private Focusable thisFocusable = null;
	private ButtonBounce bounce = null;

	protected abstract void OnTouchStart();
	protected abstract void OnTouchCancel();
	protected abstract void OnTouchConfirm();

	public virtual void Start() {
		bounce = GetComponent<ButtonBounce>();

		// Subscribe to the SceneSwitched event so we can reset the Focusable
		if (SceneMgr.Instance) {
			SceneMgr.Instance.OnSceneSwitched += new DefaultHandler(Instance_OnSceneSwitched);
		}

		ResetFocusable();
	}

	private void ResetFocusable() {
		// Check parents for the Focusable unless we're forcing the parent Focusable
		Transform parent = this.transform;
		// Depth 0 is this object itself, so forceParentFocusable skips a Focusable sitting on this
		// GameObject and takes the nearest ancestor's instead.
		int searchDepth = 0;
		while (parent != null) {
			Focusable f = parent.GetComponent<Focusable>();
			if (f) {
				if (!forceParentFocusable || searchDepth > 0) {
					thisFocusable = f;
					break;
				}
			}
			parent = parent.parent;
			searchDepth++;
		}

		// The scene may have changed, so whether panning can cancel a press is recomputed here
		// too.
		UpdateNavCam();
	}

	void OnDisable() {
		// Ends any press in progress when disabled, so currentTouchable is not left pointing at an
		// inactive object.
		OnMouseUp();
	}

	public virtual void OnDestroy() {
		if (SceneMgr.Instance) {
			SceneMgr.Instance.OnSceneSwitched -= new DefaultHandler(Instance_OnSceneSwitched);
		}

		// Remove static reference if we're the currentTouchable.
		// If we didn't do this, the static reference would cause the game to never destroy this GO.
		if (currentTouchable == this) {
			currentTouchable = null;
		}
	}

	void Instance_OnSceneSwitched (object sender, System.EventArgs e) {
		ResetFocusable();
	}

	private void UpdateNavCam() {
		if (!SceneMgr.Instance) return;

		Scene currentScene = SceneMgr.Instance.GetCurrentScene();
		hasNavCam = currentScene != null && currentScene.sceneCam.GetComponent<CameraNavigator>() != null;
	}
	
	private void OnMouseDown() {
		if (!HasFocus()) return;

		// If this Touchable can't override the current Touchable due to a lower priority, return
		if (currentTouchable && currentTouchable.priority >= this.priority) {
			return;
		}

		// If we're overriding another Touchable, exit that Touchable first
		if (currentTouchable && currentTouchable.priority < this.priority) {
			// Cancels the lower-priority press before this one takes the shared slot.
			currentTouchable.OnMouseExit();
		}

		// Press position is kept so Update can measure drag distance for pan detection.
		touchPos = Input.mousePosition;
		currentTouchable = this;
		selected = true;
		isMouseOver = true;
		
		if (bounce) bounce.ScaleButtonIn();
		
		OnTouchStart();
	}
	
	protected void OnMouseUp() {
		if (isMouseOver) {
			isMouseOver = false;
		}

		if (selected) {
			currentTouchable = null;
			selected = false;

			// Focus can be lost while held; the release then cancels instead of confirming.
			if (!HasFocus()) {
				if (bounce) bounce.ScaleButtonOut();

				OnTouchCancel();
				return;
			}
			if (bounce) bounce.ScaleButtonOut();

			OnTouchConfirm();
		}
	}
	
	private void OnMouseEnter() {
		if (selected) {
			isMouseOver = true;
		}
	}
	
	protected void OnMouseExit() {
		// Sticky selections survive leaving the object and are only cleared by release, Deselect
		// or a pan.
		if (selected && !stickySelection) {
			currentTouchable = null;
			selected = false;
			
			if (bounce) bounce.ScaleButtonOut();
			
			OnTouchCancel();
		}
		
		isMouseOver = false;
	}

	public virtual void Update() {
		// Pan cancel only applies when the current scene camera has a CameraNavigator.
		if (selected && hasNavCam) {
			float touchDif = (Input.mousePosition - touchPos).magnitude;
			// The mouse has to move this much in order to make the Touchable realize that the player is trying to pan the camera
			if (touchDif > 20.0f) {
				OnMouseExit();
			}
		}
	}

	private bool HasFocus() {
		if (thisFocusable && !thisFocusable.GetActive()) {
			return false;
		}
		// With no Focusable and no SceneMgr, presses are always accepted.
		if (!thisFocusable && !SceneMgr.Instance) {
			return true;
		}
		if (!thisFocusable && !SceneMgr.Instance.GetCurrentScene().focusable.GetActive()) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Cancels without scaling the bounce back out, unlike release or exit.
	/// </summary>
	protected void Deselect() {
		if (selected) {
			selected = false;
			currentTouchable = null;
			isMouseOver = false;
			OnTouchCancel();
		}
	}

	public bool IsSelected() {
		return selected;
	}

	public bool IsMouseOver() {
		return isMouseOver;
	}
}
