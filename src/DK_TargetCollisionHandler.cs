/*
 * Ends the game when a hot dog falls below missThresholdY without having been hit. The collision
 * receiver on the same object marks the hit, and OnEnable clears both flags so that a re-enabled
 * target is checked again.
 */
using UnityEngine;

public class DK_TargetCollisionHandler : MonoBehaviour
{
	public bool isBird;
	public DK_GameEventManager eventManager;
	public OMGPlayerCollisionReceiver collider;
	
	public bool targetActive;
	
	public float missThresholdY; 
	public float destroyThresholdY;
	
	private bool hotdogBeenHit;
	
	private void Start()
	{
		eventManager = DK_SceneManager.Instance.eventManager;
		collider = gameObject.GetComponent<OMGPlayerCollisionReceiver>();
		
		collider.OnHit += OnHit;
		
		targetActive = true;
	}
	
	private void OnEnable()
	{
		hotdogBeenHit = false;
		targetActive = true;
	}
	
	private void Update()
	{
		if (targetActive) {
			float yPosition = transform.position.y;
			if (yPosition < missThresholdY && !isBird && !hotdogBeenHit) {
				eventManager.TriggerMissHotDog();				
				eventManager.TriggerGameOver();
				// This flag is cleared so the miss and game over events fire only once for each
				// target.
				targetActive = false;
			}
		}
	}
	
	private void OnHit(object sender, System.EventArgs args)
	{
		if (!isBird) {
			hotdogBeenHit = true;
		}
	}
}
