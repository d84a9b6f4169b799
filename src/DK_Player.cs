/*
 * Moves the player between two set positions while the spawner reports the game as running. Each
 * Jump press or left click flips the side, fires the side and move events and shows that side's
 * dash effect. Update then slides the player to the destination and, on arrival, goes idle and
 * hides the effects. GameOver hides both effects and plays the death animation.
 */
using UnityEngine;

public class DK_Player : MonoBehaviour
{
	
	private DK_GameEventManager eventManager;
 	private Minigame minigame;
	private DK_ObstacleSpawner spawner;

	public Animator animator;

	public bool isMoving;
	private bool isLeft;

	public Vector3 positionRight;
	public Vector3 positionLeft;
	private Vector3 destination;
	
	public SpriteRenderer dashFXRight;
	public SpriteRenderer dashFXLeft;

	private void Start()
	{
		eventManager = DK_SceneManager.Instance.eventManager;
		minigame = DK_SceneManager.Instance.minigame;
		spawner = DK_SceneManager.Instance.obstacleSpawner;

		eventManager.GameOver += GameOver;
		
		// The player starts on the left side, but the transform is not moved here, so it stays
		// wherever it was placed in the scene.
		isMoving = false;
		destination = positionLeft;
		isLeft = true;
	}

	private void Update()
	{
		if (spawner.gameRunning) {
			// A press during a slide reverses the destination partway across, and the slide keeps
			// the same speed.
			if ((Input.GetButtonDown("Jump")) || (Input.GetMouseButtonDown(0))) {
				if (isLeft) {
					isLeft = false;
					destination = positionRight;
					animator.SetTrigger("GORIGHT");
					eventManager.TriggerPlayerOnRight();
					dashFXRight.enabled = true;
					dashFXLeft.enabled = false;
				} else {
					isLeft = true;
					destination = positionLeft;
					animator.SetTrigger("GOLEFT");
					eventManager.TriggerPlayerOnLeft();
					dashFXRight.enabled = false;
					dashFXLeft.enabled = true;
				}
				eventManager.TriggerPlayerMove();
				isMoving = true;
			}
			
			if (isMoving) {
				if (transform.position != destination)
				{
					float distance = (positionLeft - positionRight).magnitude;
					// Speed is scaled so that a full crossing takes playerSpeed seconds: a gap of
					// 4 units with playerSpeed 0.5 gives 8 units per second.
					float moveSpeed = distance / spawner.playerSpeed;
					transform.position = Vector3.MoveTowards(transform.position, destination, moveSpeed * Time.deltaTime);
				}
				else
				{
					isMoving = false;	
					animator.SetTrigger("GOIDLE");
					eventManager.TriggerPlayerIdle();
					dashFXRight.enabled = false;
					dashFXLeft.enabled = false;
				}		
			}
		}
	}
	
	private void GameOver()
	{
		dashFXRight.enabled = false;
		dashFXLeft.enabled = false;
		animator.SetTrigger("DEAD");
	}
	
}
