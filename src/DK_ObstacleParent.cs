using UnityEngine;

public class DK_ObstacleParent : MonoBehaviour {
	
	DK_ObstacleSpawner spawner;
	// Use this for initialization
	void Start () {
		spawner = DK_SceneManager.Instance.obstacleSpawner;
	}
	
	// Update is called once per frame
	void Update () {
		if(spawner.gameRunning){	
			float posY = transform.position.y;
			// Pieces fall only while the game is running; game over or quitting freezes them in
			// place.
			posY -= spawner.obstacleSpeed*Time.deltaTime;
			transform.position = new Vector3(transform.position.x, posY, transform.position.z);
		}
	}
}
