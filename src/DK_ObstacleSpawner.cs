/*
 * Spawns obstacles from pools at the top of the lane and speeds up the game over time. After a one
 * second delay, Start launches two coroutines. One spawns an obstacle every spawnDelay seconds
 * while gameRunning is true. The other raises speed at fixed intervals up to a configured cap.
 * GameOver and PlayerQuit clear gameRunning and zero the speeds, which ends both loops and freezes
 * moving obstacles that read obstacleSpeed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DK_ObstacleSpawner : MonoBehaviour {
	public PrefabPool singlePool;
	public PrefabPool doubleRightPool;
	public PrefabPool doubleLeftPool;
	public PrefabPool hotDogPool;
	public PrefabPool birdPool;
	DK_GameEventManager eventManager;
	public GameObject obstacleParent, spawnParent;
	Minigame minigame;
	public bool gameRunning;
	/// <summary>
	/// obstacleSpeed, playerSpeed and spawnDelay start from inspector values, and RampSpeed only
	/// scales them. max_speed and speed_ramp_delay are read from minigame data.
	/// </summary>
	public float spawnDelay, speedRampDelay, obstacleSpeed, playerSpeed;
	public int maxSpeed, gameSpeed;
	GameObject obs;

	// Use this for initialization
	void Start () {
		eventManager = DK_SceneManager.Instance.eventManager;
		minigame = DK_SceneManager.Instance.minigame;
		eventManager.GameOver += HandleGameOver;
		eventManager.PlayerQuit += HandlePlayerQuit;
		maxSpeed = minigame.GetDataInt ("max_speed");
		speedRampDelay = minigame.GetDataFloat ("speed_ramp_delay");
		gameRunning = true;
		gameSpeed = 1;
		
		StartCoroutine (Startup ());
	}

	void HandlePlayerQuit ()
	{
		gameRunning = false;
		obstacleSpeed = 0;
		playerSpeed = 0;
	}

	void HandleGameOver ()
	{
		gameRunning = false;
		obstacleSpeed = 0;
		playerSpeed = 0;
		// Only game over, not quitting, records the played flag in the profile.
		minigame.SetProfileBool("played_omg");
	}

	IEnumerator Startup(){
		yield return new WaitForSeconds(1);
		StartCoroutine(SpawnObstacles ());
		StartCoroutine (RampSpeed ());
	}
	
	IEnumerator SpawnObstacles(){
		// Starting lastsd at 7 means the first spawn can never be a double, and no two doubles
		// ever come in a row.
		int lastsd = 7;
		int sd = 0;
		while(gameRunning){
			if(lastsd == 7){
				// After a double the roll covers 0 to 6, so it is always a single. Otherwise it
				// covers 0 to 7. Odds per roll of 8: center 3/8, right 2/8, left 2/8, double 1/8.
				sd = Random.Range(0, 7);
			}
			else{
				sd = Random.Range(0, 8);
			}
			switch( sd ) {
				case 0:
					obs = singlePool.SpawnAtPosition(new Vector3(0f, 8.25f, 0f), spawnParent);
					break;
				case 1:
					obs = singlePool.SpawnAtPosition(new Vector3(0f, 8.25f, 0f), spawnParent);
					break;
				case 2:
					obs = singlePool.SpawnAtPosition(new Vector3(0f, 8.25f, 0f), spawnParent);
					break;
				case 3:
					obs = singlePool.SpawnAtPosition(new Vector3(1.8f, 8.25f, 0f), spawnParent);
					break;
				case 4:
					obs = singlePool.SpawnAtPosition(new Vector3(1.8f, 8.25f, 0f), spawnParent);
					break;
				case 5:
					obs = singlePool.SpawnAtPosition(new Vector3(-1.8f, 8.25f, 0f), spawnParent);
					break;
				case 6:
					obs = singlePool.SpawnAtPosition(new Vector3(-1.8f, 8.25f, 0f), spawnParent);
					break;
				case 7:
					// A double picks right or left with equal chance, and both spawn at the center
					// x.
					int dldr = Random.Range (0, 2);
					if (dldr == 0){
						obs = doubleRightPool.SpawnAtPosition(new Vector3(0f, 8.25f, 0f), spawnParent);
					}
					else{
						obs = doubleLeftPool.SpawnAtPosition(new Vector3(0f, 8.25f, 0f), spawnParent);
					}
					break;
				}
			// Reparenting to obstacleParent makes the obstacle follow that parent's transform as
			// it moves.
			obs.transform.parent = obstacleParent.transform;
			lastsd = sd;
			yield return new WaitForSeconds(spawnDelay);
		}
	}
	
	IEnumerator RampSpeed(){
		// The loop runs maxSpeed - 1 times from gameSpeed 1, and stops early if the game ends.
		while(gameSpeed < maxSpeed && gameRunning){
		yield return new WaitForSeconds(speedRampDelay);
		// 1.0526 × 0.95 ≈ 1.0, so a faster obstacle speed and a shorter spawn delay together keep
		// the distance between spawned obstacles almost constant. Example: speed 4 and delay 2
		// give 8 units; after one step, 4.21 × 1.9 ≈ 8.
		obstacleSpeed *= 1.0526f;
		playerSpeed *= .95f;
		spawnDelay *= .95f;
		gameSpeed += 1;
		}
}
}
