/*
 * Acts as the central hub for game events, built from parameterless events. Components get the
 * shared instance from DK_SceneManager.Instance.eventManager and subscribe handlers or call the
 * Trigger methods. Each trigger calls every handler that is subscribed at that moment, on the
 * caller's thread and before it returns, so the order of triggers sets the order in which
 * listeners react.
 */
using UnityEngine;

public class DK_GameEventManager : MonoBehaviour {
	
	/// <summary>
	/// Handlers take no arguments, so listeners learn only which event fired and nothing about its
	/// source.
	/// </summary>
	public delegate void DK_GameEvent();
	// player events
	public event DK_GameEvent PlayerMove;
	public event DK_GameEvent PlayerIdle;
	public event DK_GameEvent PlayerOnLeft;
	public event DK_GameEvent PlayerOnRight;
	
	// hit events
	public event DK_GameEvent HitKetchupHotDog;
	public event DK_GameEvent HitMustardHotDog;
	public event DK_GameEvent HitRelishHotDog;
	public event DK_GameEvent BirdDodge;
	public event DK_GameEvent HitWall;
	public event DK_GameEvent HitBird;
	public event DK_GameEvent MissHotDog;
	public event DK_GameEvent GameOver;
	public event DK_GameEvent PlayerQuit;
	
	// Player Events
		public void TriggerPlayerMove(){
			// Raising a C# event that has no subscribers would throw NullReferenceException, so
			// every trigger checks for null first.
			if (PlayerMove != null) PlayerMove();
		}
		public void TriggerPlayerIdle(){
			if (PlayerIdle != null) PlayerIdle();
		}
		public void TriggerPlayerOnLeft(){
			if (PlayerOnLeft != null) PlayerOnLeft();
		}
		public void TriggerPlayerOnRight(){
			if (PlayerOnRight != null) PlayerOnRight();
		}
	// Target Events
		public void TriggerHitKetchupHotDog(){
			if (HitKetchupHotDog != null) HitKetchupHotDog();
		}
		public void TriggerHitMustardHotDog(){
			if (HitMustardHotDog != null) HitMustardHotDog();
		}
		public void TriggerHitRelishHotDog(){
			if (HitRelishHotDog != null) HitRelishHotDog();
		}
		public void TriggerBirdDodge(){
			if (BirdDodge != null) BirdDodge();
		}
		public void TriggerHitWall(){
			if (HitWall != null) HitWall();
		}
		public void TriggerHitBird(){
			if (HitBird != null) HitBird();
		}
		public void TriggerMissHotDog(){
			if (MissHotDog != null) MissHotDog();
		}
		/// <summary>
		/// Several listeners stop the game on this event, including the obstacle spawner, which
		/// zeroes speeds and stops spawning.
		/// </summary>
		public void TriggerGameOver(){
			if (GameOver != null) GameOver();
		}
		public void TriggerPlayerQuit(){
			if (PlayerQuit != null) PlayerQuit();
		}
}
