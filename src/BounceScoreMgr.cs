using UnityEngine;

/// <summary>
/// Start and Update do nothing yet.
/// </summary>
public class BounceScoreMgr : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
