/*
 * Walks the current beatnik back and forth along the line between two end transforms. A coroutine
 * waits, then SetNewTarget picks a target and requests the walking animation. Update moves the
 * beatnik at a fixed speed while its animation state is a walking one, and on arrival clears the
 * request and starts the next wait. The walking flag gates retargeting; it is cleared while the
 * beatnik is critically dirty, sad or showing speech, and set again when those end. Facing is done
 * by flipping the x scale, and the speech bubble parent is mirrored to match.
 */
using System.Collections.Generic;
using System;
using System.Collections;
using UnityEngine;

public class ApartmentWalkingBeatnik : MonoBehaviour {
	Beatnik beatnik;
	public Transform leftmostPos, rightmostPos;
	Vector3 targetPosition;
	float speed = 1.6f;
	float minWalkDistance = 5;
	/// <summary>
	/// The bubble offset is treated as correct when facing left; when facing right its x is
	/// negated, and SetBeatnik and OnDestroy undo that.
	/// </summary>
	bool movingLeft = true;
	bool walking = false;

	void Start () {
		PetcareMgr.Instance.OnActiveBeatnikDirtyCriticalChanged += Instance_OnActiveBeatnikDirtyCriticalChanged;
		PetcareMgr.Instance.OnActiveBeatnikSadChanged += Instance_OnActiveBeatnikSadChanged;
		StartWalking();
		// Running both handlers once stops a beatnik that is already dirty or sad straight away.
		Instance_OnActiveBeatnikDirtyCriticalChanged(null, null);
		Instance_OnActiveBeatnikSadChanged(null, null);
	}

	void Instance_OnActiveBeatnikDirtyCriticalChanged (object sender, System.EventArgs e) {
		if (PetcareMgr.Instance.GetActiveBeatnikDirtyCritical()) {
			StopWalking();
		}
		else if (!PetcareMgr.Instance.GetActiveBeatnikSad()) {
			StartWalking();
		}
	}

	void Instance_OnActiveBeatnikSadChanged (object sender, System.EventArgs e) {
		if (PetcareMgr.Instance.GetActiveBeatnikSad()) {
			StopWalking();
		}
		else if (!PetcareMgr.Instance.GetActiveBeatnikDirtyCritical()) {
			StartWalking();
		}
	}
	
	void SetNewTarget() {
		if (IsBeatnikWalking() || InTutorial()) {
			return;
		}
		var originalTarget = targetPosition;
		// With ends at x 0 and 10 and an old target at 3, the far end is 10, more than 5 away, so
		// random points are drawn until one is at least 5 from 3. With ends 0 and 8 and an old
		// target at 4, no point qualifies and the target becomes the end at 8.
		var farEnd = (originalTarget - leftmostPos.position).magnitude > (originalTarget - rightmostPos.position).magnitude
			? leftmostPos.position : rightmostPos.position;
		// Keeps picking points until the new one is at least minWalkDistance away from the old
		// target; if no point on the span is that far, the farther end point is used instead.
		if ((originalTarget - farEnd).magnitude <= minWalkDistance) {
			targetPosition = farEnd;
		}
		else {
			while ((originalTarget - targetPosition).magnitude < minWalkDistance) {
				targetPosition = UnityEngine.Vector3.Lerp(leftmostPos.position, rightmostPos.position, UnityEngine.Random.Range(0f, 100f)/100f);
			}
		}
		beatnik.animationController.ExternalRequestNextState(BeatnikAnimationController.AnimationState.kWalking);
		var wasMovingLeft = movingLeft;
		// A positive x scale means facing left.
		movingLeft = beatnik.transform.position.x > targetPosition.x;
		var scale = beatnik.transform.localScale;
		scale.x = movingLeft ? Mathf.Abs(scale.x) : -Mathf.Abs(scale.x);
		beatnik.transform.localScale = scale;

		if (movingLeft != wasMovingLeft) {
			var pos = beatnik.conversationBubbleParent.localPosition;
			pos.x *= -1;
			beatnik.conversationBubbleParent.localPosition = pos;
		}
	}

	public void StopWalking () {
		if (!walking) {return;}
		beatnik.animationController.ClearRequestState();
		if (beatnik != null && beatnik.transform != null) {
			// The next target is then chosen at least minWalkDistance from where the beatnik
			// stopped.
			targetPosition = beatnik.transform.position;
		}
		walking = false;
	}

	public void StartWalking () {
		if (walking) {return;}
		StartCoroutine(WaitThenRetarget());
		walking = true;
	}

	public void SetBeatnik (Beatnik b) {
		// Before switching, the handlers are removed from the old beatnik and its bubble offset is
		// restored if it was mirrored.
		if (beatnik != null) {
			beatnik.conversation.OnTokenDisplayed -= Instance_OnTokenDisplayed;
			beatnik.conversation.OnTokenSpoken -= Instance_OnTokenSpoken;
			if (!movingLeft) {
				var pos = beatnik.conversationBubbleParent.localPosition;
				pos.x *= -1;
				beatnik.conversationBubbleParent.localPosition = pos;
			}
		}
		beatnik = b;
		beatnik.conversation.OnTokenDisplayed += Instance_OnTokenDisplayed;
		beatnik.conversation.OnTokenSpoken += Instance_OnTokenSpoken;
	}

	void Instance_OnTokenDisplayed (object sender, BeatnikConversation.SpeechArgs args) {
		StopWalking();
	}
	void Instance_OnTokenSpoken (object sender, BeatnikConversation.SpeechArgs args) {
		StartWalking();
	}

	
	void OnDestroy () {
		StopWalking();
		if (!movingLeft && beatnik != null && beatnik.conversationBubbleParent != null) {
			var pos = beatnik.conversationBubbleParent.localPosition;
			pos.x *= -1;
			beatnik.conversationBubbleParent.localPosition = pos;
		}
		if (beatnik && beatnik.conversation) {
			beatnik.conversation.OnTokenDisplayed -= Instance_OnTokenDisplayed;
		}
		if (beatnik && beatnik.conversation) {
			beatnik.conversation.OnTokenSpoken -= Instance_OnTokenSpoken;
		}
		if (PetcareMgr.Instance) {
			PetcareMgr.Instance.OnActiveBeatnikDirtyCriticalChanged -= Instance_OnActiveBeatnikDirtyCriticalChanged;
		}
		if (PetcareMgr.Instance) {
			PetcareMgr.Instance.OnActiveBeatnikSadChanged -= Instance_OnActiveBeatnikSadChanged;
		}
	}

	void Update () {
		if (IsBeatnikWalking()) {
			if (!movingLeft) {
				var pos = beatnik.transform.position;
				pos.x += speed*Time.deltaTime;
				beatnik.transform.position = pos;
			}
			else {
				var pos = beatnik.transform.position;
				pos.x -= speed*Time.deltaTime;
				beatnik.transform.position = pos;
			}
			// Clearing the request ends IsBeatnikWalking, so the next target comes only after the
			// coroutine's wait.
			if (BeatnikAtOrBeyondTarget()) {
				beatnik.animationController.ClearRequestState();
				StartCoroutine(WaitThenRetarget());
			}
		}
	} // void Update ()

	bool BeatnikAtOrBeyondTarget () {
		// Being within 0.5 units, or past the target in the direction of travel, counts as
		// arrived.
		return ((targetPosition - beatnik.transform.position).magnitude < 0.5f)
			|| (movingLeft && beatnik.transform.position.x < targetPosition.x)
			|| (!movingLeft && beatnik.transform.position.x > targetPosition.x);
	}

	IEnumerator WaitThenRetarget () {
		// Integer Range(1, 15) yields 1 to 14 and 14/k uses integer division, so the wait is 7 s
		// for k=1, 14 s for k=2, 17 s for k=3 and 20 s for k from 8 to 14.
		yield return new WaitForSeconds(21-14/UnityEngine.Random.Range(1, 15));
		
		// If walking stopped during the wait, no new target is chosen.
		if (!walking) {
			yield break;
		}
		SetNewTarget();

	}

	bool IsBeatnikWalking () {
		return beatnik.animationController.state == BeatnikAnimationController.AnimationState.kWalking
			|| beatnik.animationController.state == BeatnikAnimationController.AnimationState.kRunning
			|| beatnik.animationController.state == BeatnikAnimationController.AnimationState.kDancingWalk;
	}
	
	bool InTutorial () {
		return !UnlockMgr.Instance.GetData("hud_cleanliness").GetUnlocked();
	}
	
}
