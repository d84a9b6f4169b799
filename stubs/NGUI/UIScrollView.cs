// Stand-in for NGUI's UIScrollView: moves its panel's content by drags, momentum and springs, keeps it within bounds and its scroll bars in step; no drawing.
using System;
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
		Unrestricted,
		Custom,
	}

	public enum DragEffect
	{
		None,
		Momentum,
		MomentumAndSpring,
	}

	public delegate void OnDragNotification();

	public Movement movement = Movement.Horizontal;
	public DragEffect dragEffect = DragEffect.MomentumAndSpring;
	public bool restrictWithinPanel = true;
	public Vector2 customMovement = new Vector2(1f, 0f);
	public UIProgressBar horizontalScrollBar;
	public UIProgressBar verticalScrollBar;

	[NonSerialized] public OnDragNotification onDragStarted;
	[NonSerialized] public OnDragNotification onDragFinished;
	[NonSerialized] public OnDragNotification onStoppedMoving;

	[NonSerialized] protected Bounds mBounds;
	[NonSerialized] protected bool mCalculatedBounds = false;
	[NonSerialized] protected bool mPressed = false;
	[NonSerialized] protected Vector3 mMomentum = Vector3.zero;

	[NonSerialized] UIPanel mPanel;
	[NonSerialized] bool mDragStarted;
	[NonSerialized] bool mMoving;
	[NonSerialized] bool mIgnoreCallbacks;
	[NonSerialized] UIProgressBar mHookedH, mHookedV;

	public UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = GetComponent<UIPanel>();
			return mPanel;
		}
	}

	public bool canMoveHorizontally
	{
		get { return movement == Movement.Horizontal || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.x != 0f); }
	}

	public bool canMoveVertically
	{
		get { return movement == Movement.Vertical || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.y != 0f); }
	}

	// The content's bounds in the scroll view's own space.
	public virtual Bounds bounds
	{
		get
		{
			if (!mCalculatedBounds)
			{
				mCalculatedBounds = true;
				mBounds = NGUIMath.CalculateRelativeWidgetBounds(transform, transform, false);
			}
			return mBounds;
		}
	}

	bool HasContent(Bounds b) { return b.size.x > 0f || b.size.y > 0f; }

	// Moves the content (the panel's transform) while its clip area stays in place.
	internal void MoveRelative(Vector3 relative)
	{
		// Unlike NGUI's UIScrollView, whose MoveRelative also brings the scroll bars up to date,
		// this stub only shifts the position and the clip offset. Drag, LateUpdate, the instant
		// branch of RestrictWithinBounds and SetDragAmount (when asked to) call
		// UpdateScrollbarsNow themselves, so any new caller has to do the same.
		transform.localPosition = transform.localPosition + relative;
		if (panel != null)
		{
			Vector2 co = panel.clipOffset;
			co.x -= relative.x;
			co.y -= relative.y;
			panel.clipOffset = co;
		}
	}

	// Puts the view at a fraction (0 to 1) of the scrollable range: 0 is the left or top edge.
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		if (panel == null) return;
		mCalculatedBounds = false;
		Bounds b = bounds;
		if (!HasContent(b)) return;
		Vector4 clip = panel.finalClipRegion;
		float hx = clip.z * 0.5f, hy = clip.w * 0.5f;
		float left = b.min.x + hx, right = b.max.x - hx;
		float top = b.max.y - hy, bottom = b.min.y + hy;
		float cx = right > left ? Mathf.Lerp(left, right, x) : left;
		float cy = bottom < top ? Mathf.Lerp(top, bottom, y) : top;
		MoveRelative(new Vector3(canMoveHorizontally ? clip.x - cx : 0f, canMoveVertically ? clip.y - cy : 0f, 0f));
		if (updateScrollbars) UpdateScrollbarsNow();
	}

	public void ResetPosition()
	{
		mMomentum = Vector3.zero;
		SetDragAmount(0f, 0f, true);
	}

	public void UpdateScrollbars()
	{
		mCalculatedBounds = false;
		UpdateScrollbarsNow();
	}

	internal void UpdateScrollbarsNow()
	{
		HookScrollBars();
		if (panel == null || (horizontalScrollBar == null && verticalScrollBar == null)) return;
		Bounds b = bounds;
		Vector4 clip = panel.finalClipRegion;
		float hx = clip.z * 0.5f, hy = clip.w * 0.5f;
		// contentMin / contentMax: how much content lies beyond the view's lower and upper edge.
		if (horizontalScrollBar != null)
			UpdateScrollbars(horizontalScrollBar, (clip.x - hx) - b.min.x, b.max.x - (clip.x + hx), b.size.x, clip.z, false);
		if (verticalScrollBar != null)
			UpdateScrollbars(verticalScrollBar, (clip.y - hy) - b.min.y, b.max.y - (clip.y + hy), b.size.y, clip.w, true);
	}

	protected virtual void UpdateScrollbars(UIProgressBar slider, float contentMin, float contentMax, float contentSize, float viewSize, bool inverted)
	{
		if (slider == null) return;
		mIgnoreCallbacks = true;
		float below = Mathf.Max(0f, contentMin), above = Mathf.Max(0f, contentMax);
		float hidden = below + above;
		slider.value = hidden > 0.001f ? (inverted ? above : below) / hidden : 0f;
		UIScrollBar sb = slider as UIScrollBar;
		if (sb != null) sb.barSize = contentSize > 0f ? Mathf.Clamp01(viewSize / contentSize) : 1f;
		mIgnoreCallbacks = false;
	}

	// Brings the content back inside the clip area; a short content sits at the top and left.
	public bool RestrictWithinBounds(bool instant)
	{
		if (panel == null) return false;
		Bounds b = bounds;
		if (!HasContent(b)) return false;
		Vector4 clip = panel.finalClipRegion;
		float hx = clip.z * 0.5f, hy = clip.w * 0.5f;
		Vector3 offset = new Vector3(
			canMoveHorizontally ? Constrain(b.min.x, b.max.x, clip.x - hx, clip.x + hx, false) : 0f,
			canMoveVertically ? Constrain(b.min.y, b.max.y, clip.y - hy, clip.y + hy, true) : 0f, 0f);
		if (offset.magnitude <= 0.01f) return false;
		if (instant || dragEffect != DragEffect.MomentumAndSpring)
		{
			MoveRelative(offset);
			mMomentum = Vector3.zero;
			UpdateScrollbarsNow();
		}
		else
		{
			SpringPanel.Begin(gameObject, transform.localPosition + offset, 13f);
		}
		return true;
	}

	static float Constrain(float contentMin, float contentMax, float viewMin, float viewMax, bool keepMaxEdge)
	{
		if (contentMax - contentMin > viewMax - viewMin)
		{
			if (contentMin > viewMin) return viewMin - contentMin;
			if (contentMax < viewMax) return viewMax - contentMax;
			return 0f;
		}
		return keepMaxEdge ? viewMax - contentMax : viewMin - contentMin;
	}

	// A press on the content (through UIDragScrollView) starts or ends a drag.
	internal void Press(bool pressed)
	{
		if (!NGUITools.GetActive(this)) return;
		if (pressed)
		{
			mPressed = true;
			mDragStarted = false;
			mMoving = false;
			mMomentum = Vector3.zero;
			mCalculatedBounds = false;
			SpringPanel sp = GetComponent<SpringPanel>();
			if (sp != null) sp.enabled = false;
			return;
		}
		if (!mPressed) return;
		mPressed = false;
		if (mDragStarted)
		{
			mDragStarted = false;
			if (onDragFinished != null) onDragFinished();
		}
		if (dragEffect != DragEffect.None && mMomentum.magnitude > 0.1f) mMoving = true;
		else StopMoving();
	}

	/// <summary>
	/// The delta comes in as an argument and is added to the content directly, with each axis the
	/// view cannot move on set to zero (or scaled by customMovement for Custom). NGUI's Drag()
	/// takes no argument and works out the move from UICamera's current touch.
	/// </summary>
	internal void Drag(Vector2 delta)
	{
		if (!mPressed || !NGUITools.GetActive(this)) return;
		if (!mDragStarted)
		{
			mDragStarted = true;
			if (onDragStarted != null) onDragStarted();
		}
		Vector3 offset = new Vector3(canMoveHorizontally ? delta.x : 0f, canMoveVertically ? delta.y : 0f, 0f);
		if (movement == Movement.Custom) offset = new Vector3(delta.x * customMovement.x, delta.y * customMovement.y, 0f);
		MoveRelative(offset);
		mMomentum = offset * 0.5f;
		UpdateScrollbarsNow();
	}

	void StopMoving()
	{
		mMoving = false;
		mMomentum = Vector3.zero;
		if (restrictWithinPanel) RestrictWithinBounds(dragEffect == DragEffect.None);
		if (onStoppedMoving != null) onStoppedMoving();
	}

	// Moving a scroll bar moves the view.
	void OnScrollBar()
	{
		if (mIgnoreCallbacks) return;
		float x = horizontalScrollBar != null ? horizontalScrollBar.value : 0f;
		float y = verticalScrollBar != null ? verticalScrollBar.value : 0f;
		SetDragAmount(x, y, false);
	}

	void HookScrollBars()
	{
		if (horizontalScrollBar != mHookedH)
		{
			if (mHookedH != null) EventDelegate.Remove(mHookedH.onChange, OnScrollBar);
			mHookedH = horizontalScrollBar;
			if (mHookedH != null) EventDelegate.Add(mHookedH.onChange, OnScrollBar);
		}
		if (verticalScrollBar != mHookedV)
		{
			if (mHookedV != null) EventDelegate.Remove(mHookedV.onChange, OnScrollBar);
			mHookedV = verticalScrollBar;
			if (mHookedV != null) EventDelegate.Add(mHookedV.onChange, OnScrollBar);
		}
	}

	protected virtual void Start()
	{
		HookScrollBars();
		UpdateScrollbars();
	}

	protected virtual void LateUpdate()
	{
		HookScrollBars();
		if (mPressed || !mMoving) return;
		// After a release the content glides on and slows down.
		MoveRelative(mMomentum);
		UpdateScrollbarsNow();
		mMomentum = mMomentum * Mathf.Pow(0.001f, Time.unscaledDeltaTime);
		if (mMomentum.magnitude < 0.1f) StopMoving();
	}
}
