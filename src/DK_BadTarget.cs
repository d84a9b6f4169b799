/*
 * Drives one bird obstacle through two collision receivers, and reuses it once it is enabled
 * again. The main receiver reports a hit through HitBird and then GameOver. The dodge receiver
 * reports BirdDodge, but only while the player is moving.
 */
using UnityEngine;
using System;


public class DK_BadTarget : MonoBehaviour {
	public Animator animator;
	public OMGPlayerCollisionReceiver dodgeCollider;
	public OMGPlayerCollisionReceiver mainCollider;
	DK_GameEventManager eventManager;
	public DK_Player player;
	/// <summary>
	/// Each flag makes its handler act once per activation, and OnEnable clears both flags so a
	/// reused object is armed again.
	/// </summary>
	bool beenHit;
	bool beenDodged;
	
	// Use this for initialization
	void Start () 
	{
		// The managers come from the scene singleton, so DK_SceneManager.Instance must exist
		// before this Start runs.
		eventManager = DK_SceneManager.Instance.eventManager;
		player = DK_SceneManager.Instance.player;
		mainCollider.OnHit += OnHit;
		dodgeCollider.OnHit += OnDodge;
		beenHit = false;
		beenDodged = false;
	}
	
	void OnEnable(){
		animator.Play("target_bad_idle 0");
		beenHit = false;
		beenDodged = false;
	}
	
	void OnHit(object sender, EventArgs args){
		// Only the first contact counts. HitBird fires before GameOver, so its listeners run while
		// the game is still running.
		if(!beenHit){
		animator.Play("target_bad_dodge");
		eventManager.TriggerHitBird();
		eventManager.TriggerGameOver();
		beenHit = true;
		}
	}
	void OnDodge(object sender, EventArgs args){
		// Passing the dodge zone while the player stands still counts as nothing. The flag stays
		// clear, so a later pass while moving can still count.
		if(!beenDodged && player.isMoving){
			animator.Play("target_bad_dodge");
			eventManager.TriggerBirdDodge();
			beenDodged = true;
		}
	}
}
