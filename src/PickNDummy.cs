/*
 * Exposes Utl.PickN for GameObject arrays as a method on a component.
 */
using UnityEngine;

public class PickNDummy : MonoBehaviour {

	public GameObject[] PickN(GameObject[] lst, int n)
	{
		return Utl.PickN<GameObject>(lst, n);
	}
}
