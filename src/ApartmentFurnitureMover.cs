using UnityEngine;

/// <summary>
/// Marker component; Apartment raycasts look for it to find the move handle.
/// </summary>
public class ApartmentFurnitureMover : MonoBehaviour{
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
} // class ApartmentFurnitureMover 
