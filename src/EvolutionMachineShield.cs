using UnityEngine;

/// <summary>
/// Has no behaviour; attaching it only marks an object.
/// </summary>
public class EvolutionMachineShield : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
