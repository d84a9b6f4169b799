/*
 * Fills a group of target slots with pooled birds or hot dogs. Start sorts the child transforms
 * into top and bottom rows by whether their names contain "top" or "bottom", then arranges both
 * rows. OnEnable arranges them again each time the object is enabled.
 */
using UnityEngine;
using System.Collections.Generic;

public class DK_TargetArranger : MonoBehaviour
{
	
	public PrefabPool hotdogPool;
	public PrefabPool birdPool;
	
	public List<Transform> topTargets;
	public List<Transform> bottomTargets;
	
	public List<Transform> allChildren;
	
	public int birdSpawnRatio;
	public int birdSpawnChance;
	public int hotdogSpawnChance;
	
	
	private void Start () {
		hotdogPool = DK_SceneManager.Instance.obstacleSpawner.hotDogPool;
		birdPool = DK_SceneManager.Instance.obstacleSpawner.birdPool;
		
		allChildren = new List<Transform>(gameObject.GetComponentsInChildren<Transform>());
		
		for (int i = 0; i < allChildren.Count; i++) {
			if (allChildren[i].name.Contains("top")) {
				topTargets.Add(allChildren[i]);
			} else if (allChildren[i].name.Contains("bottom")) {
				bottomTargets.Add(allChildren[i]);
			}
		}
		
		ArrangeTargetRow(topTargets);
		ArrangeTargetRow(bottomTargets);
		
	}
	
	void OnEnable () {
		ArrangeTargetRow(topTargets);
		ArrangeTargetRow(bottomTargets);

	}
	
	void ArrangeTargetRow(List<Transform> row) {
		// Random.Range with integer arguments excludes 100, so each roll is 0 to 99 and
		// birdSpawnRatio, birdSpawnChance and hotdogSpawnChance act as percentages. A single row
		// gets either only birds or only hot dogs.
		int birdSwitch = Random.Range(0,100);

		if (birdSwitch < birdSpawnRatio) {

			for (int i = 0; i < row.Count; i++) {
				int spawnSwitch = Random.Range(0,100);
				if (spawnSwitch < birdSpawnChance) {
					birdPool.SpawnAtPosition(new Vector3 (0, 0, 0), row[i].transform.gameObject);
				} 
				
				
			}
		} else {
			for (int i = 0; i < row.Count; i++) {
				int spawnSwitch = Random.Range(0,100);
				if (spawnSwitch < hotdogSpawnChance) {
					hotdogPool.SpawnAtPosition(new Vector3 (0, 0, 0), row[i].transform.gameObject);
					}
					
					
					}
		}
	}
	
	
}
