/*
 * Gives each spot object a material chosen from dirtyMaterials by Utl.PickN, indexed in step with
 * the spot array.
 */
using UnityEngine;

public class DirtySpotMgr : MonoBehaviour {
	public GameObject[] dirtySpots;
	public Material[] dirtyMaterials;

	void Start () {
		var materials = Utl.PickN<Material>(dirtyMaterials, dirtySpots.Length);
		for (int i = 0; i < dirtySpots.Length; i++) {
			dirtySpots[i].renderer.sharedMaterial = materials[i];
		}
	}
}
