/*
 * Draggable food item in the kitchen. A touch start records the start positions, Update moves the
 * item by the pointer's world offset, and trigger enter and exit events with the kitchen's feed
 * zone and return box keep a two-bit collisionMask. RefreshCollisionFlags turns changes in that
 * mask or in drag state into pet animation requests and picks FoodDropAction, which runs on
 * release: Eat, Cancel or BackToTable, each routed back into Kitchen.
 */
using System;
using UnityEngine;

public class KitchenFood : Touchable {
	
	/// <summary>
	/// Bit 0 is set while the item overlaps the feed zone and bit 1 while it overlaps the return
	/// box, so a mask of 3 means both.
	/// </summary>
	const int beatnikFlag = 1 << 0;
	const int boxFlag = 1 << 1;
	
	public float flickThresh = .1f;

    public string eatAnim;
    public string cancelAnim;
    public string idleAnim;
    public string discardAnim;

    public bool interactable = false;

    public Kitchen kitchen;
    /// <summary>
    /// Rest position, captured in Awake and again at every touch start; OnEnable and every drop
    /// action move the item back here.
    /// </summary>
    private Vector3 startPos;
    private Vector3 startInputPos;
    private Vector3 startScale;
    /// <summary>
    /// Action to run when the touch is released. It falls back to BackToTable whenever the item is
    /// over neither zone.
    /// </summary>
    private Action FoodDropAction;

    private Animator anim;

    private int collisionMask = 0;
    bool wasBeingDragged = false;
	
	void Awake() {        
        anim = GetComponent<Animator>();
        startPos = this.transform.position;
	}

    public override void Start() {
        base.Start();
        startScale = this.transform.localScale;
        FoodDropAction = BackToTable;
        // The animator stays off until StartDiscard turns it on to play the trash animation.
        anim.enabled = false;
    }

    void OnEnable() 
    {
        anim.enabled = false;
        // Turns the collider back on, since StartDiscard disables it.
        collider.enabled = true;

        transform.position = startPos;
    }
    
    void OnDisable()
    {
        // Clears stale overlap so a hidden and reshown item does not start as if it were still
        // over a zone.
        collisionMask = 0;

        FoodDropAction = BackToTable;
    }

    bool IsBeingDragged() {
        return (IsSelected() && interactable);
    }
	
	public override void Update() {
		base.Update();
		
		bool beingDragged = IsBeingDragged();
		if (beingDragged != wasBeingDragged) {
			// Only the drag state changed here, so the mask is passed as both old and new. For
			// example, releasing the item over the feed zone requests the excited pose rather than
			// the ready-to-eat one.
			RefreshCollisionFlags(collisionMask, collisionMask, wasBeingDragged, beingDragged);
			wasBeingDragged = beingDragged;
		}
		
        if (IsBeingDragged()) {
            Vector3 curMouseScreen = Input.mousePosition;
            Vector3 curPosWorld = Camera.main.ScreenToWorldPoint(curMouseScreen);
            Vector3 startMouseWorld = Camera.main.ScreenToWorldPoint(startInputPos);

            Vector3 offset = curPosWorld - startMouseWorld;
            // Depth is zeroed so the item moves only in its plane; a world offset of (0.5, -0.2,
            // 3) gives startPos + (0.5, -0.2, 0).
            offset.z = 0;

            transform.position = startPos + offset;
        }
    }
    
    #region actions
	public void Eat() {
        kitchen.EatFood();

        transform.position = startPos;
        FoodDropAction = BackToTable;
    }

    public void Cancel() {
        kitchen.CancelFood();

        transform.position = startPos;
        FoodDropAction = BackToTable;
    }
	
	public void StartDiscard() {
		// Disables dragging and collisions while the trash animation plays.
		interactable = false;
		collider.enabled = false;
		anim.enabled = true;
		anim.Play ("foodTrash");
	}
	
	public void Discard() {
        kitchen.DiscardFood();
	}
    #endregion

    public void FoodChanged(Texture2D tex, float scale) {
        this.renderer.material.mainTexture = tex;
        ChangeScale(scale);
        interactable = true;
    }

    public void FoodChanged() {
        interactable = true;
    }

    public void ChangeScale(float scale) {
        this.transform.localScale = startScale * scale;
    }


    #region Touchable(RaycastCaster)
    protected override void OnTouchStart() {
        startInputPos = Input.mousePosition;
        startPos = this.transform.position;
        kitchen.FoodPickedUp();
    }

    protected override void OnTouchCancel() {
        // A cancelled touch returns the food right away and leaves Cancel as the pending drop
        // action.
        Cancel();
        FoodDropAction = Cancel;
        kitchen.FoodDropped();
    }

    protected override void OnTouchConfirm() {
        FoodDropAction();
        kitchen.FoodDropped();
    }
	
	void OnTriggerEnter(Collider other) {
		int oldMask = collisionMask;
		
		if (other == kitchen.GetFeedZone()) {
			collisionMask |= beatnikFlag;
			RefreshCollisionFlags(oldMask, collisionMask, IsBeingDragged(), IsBeingDragged());
		} else if (other == kitchen.GetReturnToInventoryZone()) {
			collisionMask |= boxFlag;
			RefreshCollisionFlags(oldMask, collisionMask, IsBeingDragged(), IsBeingDragged());
		}
	}
	
	void OnTriggerExit(Collider other) {
        int oldMask = collisionMask;
        
        if (other == kitchen.GetFeedZone()) {
			collisionMask &= ~beatnikFlag;
			RefreshCollisionFlags(oldMask, collisionMask, IsBeingDragged(), IsBeingDragged());
        } else if (other == kitchen.GetReturnToInventoryZone()) {
			collisionMask &= ~boxFlag;
			
			RefreshCollisionFlags(oldMask, collisionMask, IsBeingDragged(), IsBeingDragged());
		}
	}
	
	void RefreshCollisionFlags(int oldFlags, int newFlags, bool oldDragging, bool newDragging)
	{
		bool oldOverCat = ((oldFlags & beatnikFlag) != 0);
		bool newOverCat = ((newFlags & beatnikFlag) != 0);
		
		// The feed zone takes priority over the box: with both bits set, the item counts as over
		// the pet only.
		bool oldOverBox = ((oldFlags & boxFlag) != 0) && !oldOverCat;
		bool newOverBox = ((newFlags & boxFlag) != 0) && !newOverCat;
		
		// Entering the feed zone while dragging arms Eat and readies the pet. Any other change in
		// pet overlap or drag state returns it to the excited pose.
		if (oldOverCat != newOverCat || oldDragging != newDragging) {
			if (newOverCat && newDragging) {
		        FoodDropAction = Eat;
				BeatnikMgr.Instance.currentBeatnik.animationController.ExternalRequestState(BeatnikAnimationController.AnimationState.kReadyToEat);
			}
	        else {
	        	BeatnikMgr.Instance.currentBeatnik.animationController.ExternalRequestState(BeatnikAnimationController.AnimationState.kFoodExcited);
			}
		}
		
		if (newOverBox != oldOverBox) {
	        // Hovering over the box tints it grey and arms Cancel; leaving restores white.
	        if (newOverBox) {
				kitchen.GetReturnToInventoryZone().GetComponent<SpriteRenderer>().color = new Color(0.7f, 0.7f, 0.7f, 1);
				FoodDropAction = Cancel;
				kitchen.FoodReturnHover();
			}
	        else {
				kitchen.GetReturnToInventoryZone().GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1);
				kitchen.FoodReturnStopHover();
			}
	    }
	    
	    if (!newOverBox && !newOverCat) {
		    FoodDropAction = BackToTable;
		}
	}
    #endregion

    void BackToTable()
    {
        transform.position = startPos;
        kitchen.BackToTable();
    }
} // class KitchenFood
