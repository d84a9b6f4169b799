/*
 * Holds a reference to a hat object assigned in the Inspector.
 */
using UnityEngine;

public class NarratorPopup : MonoBehaviour 
{
	public GameObject hat;
}
