/*
 * Each frame, copies the target's active-in-hierarchy state onto another object, changing it only
 * when they differ.
 */
using UnityEngine;

public class ActiveIfTargetActive : MonoBehaviour {

	public GameObject toSetInactive;

	public GameObject target;

	void Update () {
		if (toSetInactive.activeInHierarchy != target.activeInHierarchy)
		{
			toSetInactive.SetActive(target.activeInHierarchy);
		}
	}
}
