/*
 * Turns a pooled hot dog into a scoring target. Each time it is enabled it re-arms its collider
 * and picks a condiment type, weighted by the current score. On the first hit it plays the hit
 * animation, disables the collider, and raises the event for its type through the shared event
 * manager.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class DK_GoodTarget : MonoBehaviour {

	public Animator animator;
	public OMGPlayerCollisionReceiver collider;
	public DK_GameEventManager eventManager;
	Minigame minigame;
	public BoxCollider2D boxCollider;
	public int currentScore;
	public int hotdogType;
	/// <summary>
	/// These lists are indexed by hotdogType (0, 1 or 2), so each needs at least three entries.
	/// </summary>
	public List<int> hotdogValues;
	public List<string> hotdogIdles;
	public int mustardThreshold;
	public int relishThreshold;
	public int hotdogValue;


	// Use this for initialization
	void Start () {
		eventManager = DK_SceneManager.Instance.eventManager;
		minigame = DK_SceneManager.Instance.minigame;
		collider.OnHit += OnHit;
	}

	void OnEnable(){
		boxCollider.enabled = true;
		SpawnHotDog ();
	}
	void SpawnHotDog(){
		// Unity's integer Random.Range excludes the upper bound, so the roll falls in 0 to
		// score-1, and a score of 0 always gives 0. Example: score 50, mustard threshold 10,
		// relish threshold 30. A roll of 35 gives type 2 and a roll of 20 gives type 1. Higher
		// scores make the better types more likely.
		int currentScore = UnityEngine.Random.Range( 0, DK_SceneManager.Instance.scoreManager.currentScore );
		if (currentScore > mustardThreshold) {
			if (currentScore > relishThreshold){
				hotdogType = 2;
			}
			else{
				hotdogType = 1;
			}
		}
		else{
		    hotdogType = 0;
		}
		hotdogValue = hotdogValues[hotdogType];
		animator.Play(hotdogIdles[hotdogType]);
	}

	void OnHit(object sender, EventArgs args){
		// The enabled state of the box collider works as a once-only guard. OnEnable turns it back
		// on when the object is reused.
		if (boxCollider.enabled == true){
			animator.Play ("target_good_hit");
			boxCollider.enabled = false;
			
			if (hotdogType == 2){
				// Only type 2 also adds one to a profile counter through the minigame.
				minigame.ProfileIntDelta("hotdiggity_greendog", 1);
				eventManager.TriggerHitRelishHotDog();
			}
			if (hotdogType == 1){
				eventManager.TriggerHitMustardHotDog();
			}
			if (hotdogType == 0){
				eventManager.TriggerHitKetchupHotDog();
			}
		}
	}
}
