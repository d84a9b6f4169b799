using UnityEngine;

// Perform intitial zoom on city
public class City : MonoBehaviour
{
	// setup transitions into the city
	[System.Serializable]
	public struct CamTransition
	{
		public string fromScene; // on arrival to the city designate this transition with the 
		public Transform camTrans; // A transform in the city that represents the zoomed in transition boundary
		public Transform bnTrans; // a transform in the city where the bn should goif this transition is used
	};
	public CamTransition[] transitions; // a listing of transitions to process on start (so we know where to go...)
	
	Transform zoomOutTrans;
	public void SetZoomOutTrans(Transform t)
	{
		zoomOutTrans = t;
	}
	
	float zoomSpeed = 1.0F;
	float targetedZoomOutSpeed = 0.33F;

	void Start()
	{
		// Without a SceneMgr there is no last scene to match, so nothing plays.
		if( !SceneMgr.Instance ) return; // make sure this is a messageable scene

		// Look through the transitions to find a match and process that
		for( int ii = 0; ii < transitions.Length; ++ii )
		{
			// if the last scene matches, then process the transition
			if( transitions[ii].fromScene == SceneMgr.Instance.lastSceneType )
			{
				PlayTransition( transitions[ii] );
				// Only the first transition that matches is played.
				return;
			}
		}
	}

	/// <summary>
	/// If a build button has set a zoom target the camera heads there more slowly; otherwise it
	/// goes to the transition point.
	/// </summary>
	void PlayTransition( CamTransition t )
	{
		// Get a reference to the camera's navigator
		CameraNavigator nav = Camera.main.GetComponent<CameraNavigator>();

		// Clamp the desitination floating position based on target zoomout level
		float destinationFloat;
		if( zoomOutTrans == null ) {
			destinationFloat = t.camTrans.position.x;
		} else {
			destinationFloat = zoomOutTrans.position.x;
		}
		// Keeps the camera's left and right edges inside navRect: the view's half width is
		// orthographicSize times aspect.
		destinationFloat = Mathf.Clamp( destinationFloat,
		                               nav.navRect.min.x + Camera.main.orthographicSize*Camera.main.aspect,
		                               nav.navRect.max.x - Camera.main.orthographicSize*Camera.main.aspect);
		
		// Y is always the vertical centre of navRect, and the zoom height is half of navRect's
		// height.
		Vector3 destination = new Vector3(destinationFloat, nav.navRect.center.y, 0);

		// Prepare a zoom out from the current location
		nav.ZoomOutFromPosition( t.camTrans.position, 2, destination, (nav.navRect.height/2), zoomOutTrans == null ? zoomSpeed : targetedZoomOutSpeed);	// Zoom out from current position
		
		if( t.bnTrans )
		{
			// also move the beatkin to thisspot IMMEDIATELY (probably ok to put back after the transition...)
			GetComponent<Scene>().beatnikTrans.position = t.bnTrans.position;
			if( BeatnikMgr.Instance.currentBeatnik )
			{
				BeatnikMgr.Instance.currentBeatnik.transform.position = t.bnTrans.position;
			}
		}
	}
}
