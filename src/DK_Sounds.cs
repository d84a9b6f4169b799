/*
 * Plays one-shot clips through a single AudioSource for dodges, player moves and each hot dog hit,
 * using callbacks registered with the shared event manager in Start. On game over it stops the
 * background music, plays the lose clip, turns off looping on the scene and starts a coroutine
 * that switches to the game-over track.
 */
using UnityEngine;
using System.Collections;

public class DK_Sounds : MonoBehaviour
{
 	private DK_GameEventManager eventManager;
 	private Minigame minigame;
	private Scene scene;
	private DK_ObstacleSpawner spawner;
	
	public AudioSource audio;
	
	public AudioClip dodgeSound;
	public AudioClip ketchupSound;
    public AudioClip mustardSound;
    public AudioClip relishSound;
    public AudioClip moveSound;
    public AudioClip loseSound;
	
	public string gameOverMusic;
	public float gameOverMusicDelay;

	private void Start()
	{
		eventManager = DK_SceneManager.Instance.eventManager;
		spawner = DK_SceneManager.Instance.obstacleSpawner;
		minigame = DK_SceneManager.Instance.minigame;
		scene = DK_SceneManager.Instance.scene;

 		eventManager.GameOver += HandleGameOver;
		eventManager.PlayerMove += HandlePlayerMove;
		eventManager.HitKetchupHotDog += HandleHitKetchupHotDog;
		eventManager.HitMustardHotDog += HandleHitMustardHotDog;
		eventManager.HitRelishHotDog += HandleHitRelishHotDog;
		eventManager.BirdDodge += HandleBirdDodge;
	}
	
	void HandleBirdDodge ()
	{
		audio.PlayOneShot(dodgeSound);
	}

	private void HandleHitRelishHotDog ()
	{
		audio.PlayOneShot(relishSound);
	}

	private void HandleHitMustardHotDog ()
	{
		audio.PlayOneShot(mustardSound);
	}

	private void HandleGameOver()
	{
		minigame.StopBGM();
		audio.PlayOneShot(loseSound);
		scene.bgmLoop = false;
		
		StartCoroutine(LoseMusic());
		
	}
	
   	/// <summary>
   	/// The game-over track is set only after gameOverMusicDelay seconds, which leaves that gap
   	/// after the lose clip starts.
   	/// </summary>
   	IEnumerator LoseMusic()
    {
       yield return new WaitForSeconds (gameOverMusicDelay);
		minigame.SetBGM(gameOverMusic);
	}

	private void HandlePlayerMove()
	{
		audio.PlayOneShot(moveSound);
 	}
	
	private void HandleHitKetchupHotDog()
	{
		audio.PlayOneShot(ketchupSound);
	}
}
