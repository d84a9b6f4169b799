/*
 * Takes hits from the player collision detector and raises OnHit. It can also move the detector's
 * object to the hit site.
 */
using UnityEngine;


public class OMGPlayerCollisionReceiver : MonoBehaviour
{
	public event DefaultHandler OnHit;
	
	public bool teleportPlayerToCollisionSite;
	public bool firesOnce=true;
	
	bool hasFired;
	
	private void OnEnable()
	{
		hasFired = false;
	}
	
	public void Hit(Bounds testBounds)
	{
		// With firesOnce set, only the first hit counts until the object is enabled again.
		if (hasFired && firesOnce) {
			return;
		}
		hasFired = true;
		
		if(OnHit != null) {
			OnHit(this, null);
		}
		
		if (teleportPlayerToCollisionSite){
			var playerRange = this.collider2D.bounds;
			var targetRange = testBounds;
			
			var playerMin = playerRange.min.x;
			var playerMax = playerRange.max.x;
			var targetMin = targetRange.min.x;
			var targetMax = targetRange.max.x;
			
			var leftMost = Mathf.Min(playerMax, targetMax);
			var rightMost = Mathf.Max(playerMin, targetMin);
			
			var colSite = OMGPlayerCollisionDetector.Instance.transform.position;
			// Centres the detector on the x overlap of this collider and the test box. This
			// collider at x 0 to 2 and the box at x 1 to 4 give x 1.5.
			colSite.x = (leftMost + rightMost) / 2;
			OMGPlayerCollisionDetector.Instance.transform.position = colSite;
		}
	}
}
