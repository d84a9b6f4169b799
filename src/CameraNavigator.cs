/*
 * Moves an orthographic camera each LateUpdate using filtered touches. One finger pans, two
 * fingers pinch-zoom around their midpoint, and after release the pan keeps coasting on a decaying
 * velocity. Touch input is ignored while any registered behaviour disables movement, while a zoom
 * animation runs, when isFixedCam is set, or when the top focusable asks for it. ZoomIn, ZoomOut
 * and ZoomOutFromPosition start a scripted transition, which LateUpdate advances by interpolating
 * position and size between a stored pre-zoom view and a target. When not fixed, the view is sized
 * and clamped to stay inside navRect, and fixedWidth mode keeps size relative to an authored
 * aspect.
 */
using UnityEngine;
using System.Collections.Generic;
using ZenrinoMGameAPI;

public class CameraNavigator : MonoBehaviour 
{
	public bool isAnimationDriven = false;
	public bool fixedWidth = false;
	
    /// <summary>
    /// World rectangle the view must stay inside when not fixed; the default spans x -5..5 and y
    /// 5..15.
    /// </summary>
    public Rect navRect = new Rect(-5, 5, 10, 10);
    /// <summary>
    /// Bounds for pinch zoom only; in fixedWidth mode they apply to the authored size, not the
    /// camera size.
    /// </summary>
    public float minSize = 3;
    public float maxSize = 10;
	
    int lastNumTouches;
    Vector3 velocity;
    Vector2 lastTouchCenter;

    /// <summary>
    /// Finger IDs of the first two active touches last frame, with -10 meaning none; any change
    /// means last frame's center and distance no longer apply.
    /// </summary>
    int t0Index = -10;
    int t1Index = -10;
    float lastFingerDiff;
    public float nudgeSpeed = 1;
	
	float zoomSpeed = 4;
	
	bool movementDisabled = false;
	/// <summary>
	/// Each caller must re-enable separately, and movement resumes only when the set is empty.
	/// </summary>
	HashSet<MonoBehaviour> movementDisablers = new HashSet<MonoBehaviour>();
	
    Vector3 zoomPos;
    float zoomSize;
    float zoomAmount;
    Vector3 preZoomPos;
    float preZoomSize;
    float authoredOrthoSize; // For pinch gestures independent of aspect.
    float authoredCameraAspect = 16.0f/9.0f; // Used to convert width-relative coordinates to coordinates relative to height.
    enum ZoomState
    {
        kNotZoomed,
        kZoomingIn,
        kZoomed,
        kZoomingOut
    }
    ZoomState zoomState;
    
    public bool isFixedCam = true;
    
   
    public bool setCullingMask = true;

    void Awake() 
    {
        authoredOrthoSize = camera.orthographicSize;
        if (setCullingMask)
        {
            // Not showing layers 9 and 10
            camera.cullingMask &= ~((1 << 9) | (1 << 10));
        }
    }
    void LateUpdate() 
    {
        if (isAnimationDriven)
        {
            // The animator writes the size, so it becomes the baseline before pinch or zoom
            // changes it.
            authoredOrthoSize = camera.orthographicSize;
        }
        ZoomState oldZoomState = zoomState;
        if (zoomState == ZoomState.kZoomingIn)
        {
            // zoomAmount runs 0 to 1, so at zoomSpeed 4 zooming in takes about 0.25 s, and a 0.1 s
            // frame advances only 4/30.
            zoomAmount += zoomSpeed*Mathf.Min(1/30.0f,Time.deltaTime);
            if (zoomAmount > 1)
            {
                zoomAmount = 1;
                zoomState = ZoomState.kZoomed;
            }
        }
        if (zoomState == ZoomState.kZoomingOut)
        {
            zoomAmount -= zoomSpeed*Time.deltaTime;
            if (zoomAmount < 0)
            {
                zoomAmount = 0;
                zoomState = ZoomState.kNotZoomed;
            }
        }
		// Without a filter the frame ends here, after the zoom progress update but before anything
		// is written to the camera.
		InputFilter filter = InputFilter.Instance;
		if (filter == null)
		{
			return;
		}
        int numTouches = filter.mOutputTouches.Count;
        Vector2 touchCenter = Vector2.zero;
        int count = 0;
        Vector3 t0 = Vector3.zero;
        Vector3 t1 = Vector3.zero;
        int t0_localIndex = -10;
        int t1_localIndex = -10;

        bool disableCameraNavigator = false;
        if (FocusMgr.Instance && FocusMgr.Instance.GetTopFocusable() && FocusMgr.Instance.GetTopFocusable().disableCameraNavigator)
        {
            disableCameraNavigator = true;
        }
        // Process touches.
        if (!movementDisabled && zoomState == ZoomState.kNotZoomed && !isFixedCam && !disableCameraNavigator)
        { 
            // Ended and canceled touches are skipped; the first two active ones become t0 and t1,
            // and the center averages all active ones.
            for (int i=0; i < numTouches; ++i)
            {
                CustomTouch touch = filter.mOutputTouches[i];
                if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    continue;
                }
                touchCenter += filter.mOutputTouches[i].position;
                if (count == 0)
                {
                    t0 = (Vector3)touch.position;
                    t0_localIndex = touch.fingerId;
                }
                else if (count == 1)
                {
                    t1 = (Vector3)touch.position;
                    t1_localIndex = touch.fingerId;
                }
                ++count;
            }
        }
        numTouches = count;
        // Deltas are only used when the touch count and both finger IDs match last frame, so
        // adding or lifting a finger gives one frame with no jump.
        bool hasPrevious = numTouches > 0 && numTouches == lastNumTouches && t0_localIndex == t0Index && t1_localIndex == t1Index;
        if (numTouches > 0)
        {
            touchCenter /= numTouches;
        }
        Vector3 translation = Vector3.zero;
        float scaledOrthoSize = fixedWidth ? authoredOrthoSize : camera.orthographicSize;
        if (numTouches == 2)
        {
            float fingerDiff = (t1-t0).magnitude;
            if (hasPrevious)
            {
                // The ratio of old to new finger distance scales the size: spreading from 100 to
                // 200 px gives 0.5 and halves it; a zero distance gives 10000, which the clamp
                // then limits.
                float dist = fingerDiff > 0 
                    ?
                      lastFingerDiff/fingerDiff
                    : 10000.0f;
                float newOrthoSize = camera.orthographicSize * dist;
                
                // Camera size equals authored size divided by this factor, so clamping to
                // minSize/factor..maxSize/factor and multiplying leaves the authored size within
                // minSize..maxSize; a 4:3 screen gives 0.75.
                float aspectCorrection = fixedWidth ? Screen.width/(authoredCameraAspect*Screen.height) : 1.0f;
                scaledOrthoSize = Mathf.Clamp(newOrthoSize,minSize/aspectCorrection,maxSize/aspectCorrection);
                scaledOrthoSize *= aspectCorrection;
                Vector2 center = new Vector2(Screen.width/2,Screen.height/2);
                // Shifts the view toward the fingers' midpoint when zooming in, so the point under
                // the fingers stays roughly in place.
                Vector2 zoomCorrection = (dist - 1) * ( touchCenter - center);
                
                translation += new Vector3(zoomCorrection.x, zoomCorrection.y, 0);
            }
            lastFingerDiff = fingerDiff;
        }
        if (!isFixedCam)
        {
            // Caps size so the full view fits navRect; a 10x10 rect at aspect 16/9 gives min(2.81,
            // 5) = 2.81.
            float maxSize = Mathf.Min(navRect.width/camera.aspect/2,navRect.height/2);
            scaledOrthoSize = Mathf.Min(scaledOrthoSize,maxSize);
        }

        if (hasPrevious)
        {
            // Some movement to handle even with one finger.
            Vector2 move = touchCenter - lastTouchCenter;
            translation += new Vector3(move.x,move.y,0);
        }

        // Velocity is cleared during multi-touch, on the frame after it, and on a touch's first
        // frame; otherwise it tracks center movement per second when the filter reports changes.
        if (numTouches > 1)
        {
            velocity = Vector3.zero;
        }
        else if (lastNumTouches > 1)
        {
            velocity = Vector3.zero;
        }
        else if (lastNumTouches == 0 && numTouches == 1)
        {
            velocity = Vector3.zero; // Touch just started; might not be repeatable. Only start pan after we know it's not pinch.
        }
        else if (Time.deltaTime != 0 && numTouches > 0 && filter.haveTouchesChanged)
        {
            velocity = (Vector3)((touchCenter - lastTouchCenter) / Time.deltaTime);
        }
            	
        // With no fingers down, the camera coasts on the stored velocity, which
        // Utl.TimeInvariantSmooth then eases toward zero.
        if (numTouches == 0)
        {
            translation += velocity * Time.deltaTime;
			            
            velocity = Utl.TimeInvariantSmooth(velocity, Vector3.zero, 0.99f, Time.deltaTime);
        }
        Vector3 scaledPos;
        if (isFixedCam)
        {
            scaledPos = transform.localPosition;
        }
        else
        {
            // The visible height is 2*size, so this converts pixels to world units (size 5 at 1080
            // px is about 0.0093 per pixel); subtracting makes content follow the finger.
            translation *= (camera.orthographicSize * 2) / Screen.height;
            scaledPos = transform.localPosition - translation;
        }
        
        if (zoomState == ZoomState.kZoomingOut)
        {
            scaledPos = preZoomPos;
            scaledOrthoSize = preZoomSize;
        }
        if (zoomState != ZoomState.kNotZoomed)
        {
            float zoomLerpFactor; 
            // Otherwise the factor grows geometrically; going from size 10 toward 5 at zoomAmount
            // 0.5 gives 0.586 and size 7.07, so each step scales the size by the same ratio.
            if (zoomSize == scaledOrthoSize)
            {
                zoomLerpFactor = zoomAmount;
            }
            else
            {
                // Try not to drift towards the end value.
                zoomLerpFactor = (Mathf.Pow(zoomSize/preZoomSize,zoomAmount)-1)/((zoomSize/preZoomSize)-1);
            }
            scaledPos =  Vector3.Lerp(preZoomPos,zoomPos,zoomLerpFactor);
            scaledOrthoSize = Mathf.Lerp(preZoomSize,zoomSize,zoomLerpFactor);
        }
        if (oldZoomState == ZoomState.kZoomingOut && zoomState == ZoomState.kNotZoomed)
        {
            // Sometimes it updates between zoom out end and kNotZoomed state, meaning we 
            // lose the set values from the zoom out.
            scaledPos = preZoomPos;
            scaledOrthoSize = preZoomSize;
        }
       
        
        // Kept as the aspect-independent size that the next frame starts from.
        authoredOrthoSize = scaledOrthoSize;
        
        lastNumTouches = numTouches;
        t0Index = t0_localIndex;
        t1Index = t1_localIndex;
        lastTouchCenter = touchCenter;
        if (fixedWidth)
        {
            // For example, authored size 5 on a 4:3 screen gives 0.75*1.778*5 = 6.67, which keeps
            // the width the authored 16:9 view would show.
            camera.orthographicSize = (Screen.height/(1.0f*Screen.width))*authoredCameraAspect*authoredOrthoSize;
        }
        else
        {
            camera.orthographicSize = scaledOrthoSize; 
        }
        if (!isFixedCam)
        {
            Vector3 newPos = scaledPos;
            // Half the view width is size*aspect, so x stays far enough from each edge.
            newPos.x = Mathf.Clamp(scaledPos.x,navRect.min.x + camera.orthographicSize*camera.aspect,
                                             navRect.max.x - camera.orthographicSize*camera.aspect);

            float minY = navRect.min.y + camera.orthographicSize;
            float maxY = navRect.max.y - camera.orthographicSize;

            // When the rect is shorter than the view, the view is centered vertically instead of
            // clamped.
            if (maxY < minY)
            {
                newPos.y = (maxY+minY)/2;
                maxY = minY;
            }
            else
            {
                newPos.y = Mathf.Clamp(scaledPos.y,minY,maxY);
            }

            newPos.z = transform.localPosition.z;
            // Hitting an edge reverses coasting velocity at a tenth of its strength, giving a
            // small bounce.
            if (scaledPos.x != newPos.x)
            {
                velocity.x *= -0.1f;
            }
            if (scaledPos.y != newPos.y)
            {
                velocity.y *= -0.1f;
            }
            scaledPos = newPos;
        }
        transform.localPosition = scaledPos;

    }
    /// <summary>
    /// Also stops any coasting in progress.
    /// </summary>
    public void DisableMovement(MonoBehaviour b)
    {
        movementDisablers.Add(b);
        movementDisabled = true;
		velocity = Vector2.zero;
    }
    /// <summary>
    /// Removing a behaviour that was never added changes nothing.
    /// </summary>
    public void EnableMovement(MonoBehaviour b)
    {
        movementDisablers.Remove(b);
        if (movementDisablers.Count == 0)
        {
            movementDisabled = false;
        }
    }
    /// <summary>
    /// Moves by nudgeSpeed times the size, which is half the visible height; the next LateUpdate
    /// clamps the result when not fixed.
    /// </summary>
    public void NudgeRight()
    {
        Vector3 pos = transform.position;
        pos.x += camera.orthographicSize * nudgeSpeed;
        transform.position = pos;
    }
    public void NudgeLeft()
    {
        Vector3 pos = transform.position;
        pos.x -= camera.orthographicSize * nudgeSpeed;
        transform.position = pos;
    }
    public void NudgeUp()
    {
        Vector3 pos = transform.position;
        pos.y += camera.orthographicSize * nudgeSpeed;
        transform.position = pos;
    }
    public void NudgeDown()
    {
        Vector3 pos = transform.position;
        pos.y -= camera.orthographicSize * nudgeSpeed;
        transform.position = pos;
    }
    
    /// <summary>
    /// Records the current view as the pre-zoom view; in fixedWidth mode the aspect factor is
    /// divided out so preZoomSize is in authored units.
    /// </summary>
    public void ZoomIn(Vector3 pos, float size)
    {
        zoomState = ZoomState.kZoomingIn;
        zoomPos = pos;
        zoomPos.z = transform.localPosition.z;
        zoomSize = size;
        preZoomPos = transform.localPosition;
        if (fixedWidth)
        {
            preZoomSize = camera.orthographicSize/((Screen.height/(1.0f*Screen.width))*authoredCameraAspect);
        }
        else
        {
            preZoomSize = camera.orthographicSize;
        }
    }
    /// <summary>
    /// Runs zoomAmount back down from its current value, returning to the pre-zoom view.
    /// </summary>
    public void ZoomOut()
    {
        ZenrinoDebugMgr.Log("zoom out",0);
        zoomState = ZoomState.kZoomingOut;
    }
    /// <summary>
    /// The start view is stored as the zoom target and the end view as the pre-zoom view, so a
    /// zoom-out from 1 moves from start to end; speed stays set for later zooms.
    /// </summary>
    public void ZoomOutFromPosition(Vector3 startPos, float startSize, Vector3 endPos, float endSize, float speed)
    {
        startPos.z = transform.localPosition.z;
        endPos.z = transform.localPosition.z;
        preZoomPos = endPos;
        preZoomSize = endSize;
        zoomPos = startPos;
        zoomSize = startSize;
        camera.transform.position = startPos;
        camera.orthographicSize = startSize;
        zoomAmount = 1;
        zoomSpeed = speed;
        ZoomOut();
    }
}
