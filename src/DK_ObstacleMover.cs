/*
 * Handles a wall obstacle. Touching the player raises HitWall and then GameOver. Once the obstacle
 * has fallen below y = -5, it returns the pooled instances under its arranged children each frame.
 */
using UnityEngine;
using System;

public class DK_ObstacleMover : MonoBehaviour {
	public OMGPlayerCollisionReceiver collider;
	private DK_GameEventManager eventManager;
	// Use this for initialization
	void Start () {
		eventManager = DK_SceneManager.Instance.eventManager;
		collider.OnHit += OnHit;
	}
	
	// Update is called once per frame
	void Update () {
		float posY = transform.position.y;
		// The check runs every frame while the object is below -5, so Recall can be called more
		// than once until the pool moves it.
		if (posY < -5){
			DK_TargetArranger targetArranger = GetComponent<DK_TargetArranger>();
			foreach (Transform child in targetArranger.allChildren) {
				// Passing true also finds inactive children, so targets that are hidden or already
				// used are still returned to their pools.
				foreach(PrefabPoolInstance pool in child.GetComponentsInChildren<PrefabPoolInstance>(true)) {
					pool.Recall();
				}
			}
		}				
	}
	
	void OnHit(object sender, EventArgs args){
			// HitWall fires first so that listeners such as the instruction text react before
			// GameOver stops the game.
			eventManager.TriggerHitWall();
			eventManager.TriggerGameOver();
	}
}
