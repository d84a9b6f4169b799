/*
 * Each frame, finds the colliders that overlap the object's box collider and calls Hit on every
 * collision receiver among them.
 */
using UnityEngine;

public class OMGPlayerCollisionDetector : MonoBehaviour
{
	public static OMGPlayerCollisionDetector Instance { get; private set; }
	
	private BoxCollider2D boxCollider;
	
	
	private Bounds lastBounds;
	private bool hasLastBounds;
	
	private void Awake()
	{
		Instance = this;
	}
	
	private void Start()
	{
		boxCollider = this.collider2D as BoxCollider2D;
	}
	
	private void Update()  
	{
		PerformCollisionCheck();
	}
	
	private void PerformCollisionCheck()
	{
		var curBounds = boxCollider.bounds;
		
		// Nothing is tested on the first frame, because there is no earlier box yet.
		if (hasLastBounds) {
		    var testBounds = curBounds;
			
			var lastMin = lastBounds.min;
			var lastMax = lastBounds.max;
			var curMin = curBounds.min;
			var curMax = curBounds.max;
			
			
			// The test box is stretched back across any gap left by a jump since the last frame.
			// Last bounds at x 0 to 1 and current bounds at x 3 to 4 give a test box from x 1 to
			// 4, so objects that were passed over are still hit.
			if((curMin.x > lastMax.x)) {
				var min = curMin;
				min.x = lastMax.x;
				testBounds.SetMinMax(min, curMax);
			} else if ((curMax.x < lastMin.x)) {
				var max = curMax;
				max.x = lastMin.x;
				testBounds.SetMinMax(curMin, max);
			}
			
			var list = Physics2D.OverlapAreaAll (testBounds.min, testBounds.max);
			for (int i = 0;i<list.Length;i++) {
				var receiver = list[i].GetComponent<OMGPlayerCollisionReceiver>();
				if (receiver) {
					receiver.Hit(testBounds);
				}
			}
		}
		
		hasLastBounds = true;
		lastBounds = curBounds;
	}
}
