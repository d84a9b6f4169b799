using UnityEngine;

/// <summary>
/// Marker component; Apartment raycasts look for it to find the delete handle.
/// </summary>
public class ApartmentFurnitureX : MonoBehaviour{
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
} // class ApartmentFurnitureX 
