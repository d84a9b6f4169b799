using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The central touch filter: each frame it turns the pointer into CustomTouch records for the
/// world (camera panning, Bounce, speeding up text), leaving out touches the UI takes. The press
/// comes from the mouse, which Unity also drives from the first finger on a device. A touch that
/// begins on a collider under the UI camera's root belongs to the UI and stays out of the list
/// until it ends.
/// </summary>
public class InputFilter : MonoBehaviour
{
	public static InputFilter Instance { get; private set; }

	private List<CustomTouch> outputTouches = new List<CustomTouch>();
	private bool touchesChanged;
	private int refreshedFrame = -1;

	private bool pointerDown;
	private Vector2 lastPosition;
	private bool claimedByUI;

	/// <summary>
	/// This frame's touches. The list is brought up to date on the first read in a frame, so
	/// scripts see the same touches whatever order their Updates run in.
	/// </summary>
	public List<CustomTouch> mOutputTouches
	{
		get
		{
			Refresh();
			return outputTouches;
		}
	}

	/// <summary>
	/// True when this frame brought new touch data: a touch began, moved or ended.
	/// </summary>
	public bool haveTouchesChanged
	{
		get
		{
			Refresh();
			return touchesChanged;
		}
	}

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	void Update()
	{
		Refresh();
	}

	private void Refresh()
	{
		if (refreshedFrame == Time.frameCount)
		{
			return;
		}
		refreshedFrame = Time.frameCount;
		outputTouches.Clear();
		touchesChanged = false;

		// A press and release within one frame still counts: it begins now and ends next frame.
		bool pressed = Input.GetMouseButtonDown(0);
		bool down = Input.GetMouseButton(0) || pressed;
		Vector2 position = Input.mousePosition;
		if (down || pointerDown)
		{
			CustomTouch touch = new CustomTouch();
			touch.fingerId = 0;
			touch.position = position;
			touch.tapCount = 1;
			touch.deltaTime = Time.unscaledDeltaTime;
			if (!pointerDown)
			{
				touch.phase = TouchPhase.Began;
				touch.deltaPosition = Vector2.zero;
				claimedByUI = IsOverUI(position);
			}
			else
			{
				touch.deltaPosition = position - lastPosition;
				if (!down)
				{
					touch.phase = TouchPhase.Ended;
				}
				else if (touch.deltaPosition.x == 0f && touch.deltaPosition.y == 0f)
				{
					touch.phase = TouchPhase.Stationary;
				}
				else
				{
					touch.phase = TouchPhase.Moved;
				}
			}
			if (!claimedByUI)
			{
				outputTouches.Add(touch);
				touchesChanged = touch.phase != TouchPhase.Stationary;
			}
		}
		pointerDown = down;
		lastPosition = position;
	}

	/// <summary>
	/// Whether a point on the screen lies on the UI: a ray from the HUD's UI camera hits a collider
	/// in the same hierarchy as that camera, as NGUI's widgets are.
	/// </summary>
	private bool IsOverUI(Vector2 position)
	{
		if (!HUDMgr.Instance)
		{
			return false;
		}
		Camera uiCamera = HUDMgr.Instance.uiCamera;
		if (!uiCamera)
		{
			return false;
		}
		Transform uiRoot = uiCamera.transform.root;
		foreach (RaycastHit hit in Physics.RaycastAll(uiCamera.ScreenPointToRay(position), float.PositiveInfinity, uiCamera.cullingMask))
		{
			if (hit.collider && hit.collider.transform.root == uiRoot)
			{
				return true;
			}
		}
		return false;
	}
}
