/*
 * Creates this scene's HUD UI from a prefab while the scene is active. When the scene is left, it
 * destroys the UI and calls Accessory.RemarkOnNewClothing.
 */
using UnityEngine;

public class Closet : MonoBehaviour
{
	public Scene myScene;
	public GameObject uiPrefab;
	private GameObject ui;

	void Start ()
	{
		myScene.OnSceneActivated += OnSceneActivated;
		myScene.OnSceneDeactivated += OnSceneDeactivated;
		
		if( SceneMgr.Instance && SceneMgr.Instance.GetCurrentScene() == myScene )
		{
			// The scene may already be current when this starts, so activation is run by hand.
			OnSceneActivated(null, null);
		}
	}
	
	void OnDestroy()
	{
		if( myScene )
		{
			myScene.OnSceneActivated -= OnSceneActivated;
			myScene.OnSceneDeactivated -= OnSceneDeactivated;
		}
	}
	
	void OnSceneActivated(object sender, System.EventArgs e)
	{
		if( uiPrefab )
		{
			ui = HUDMgr.Instance.CreateSceneUI( uiPrefab );
		}		
	}
	
	void OnSceneDeactivated(object sender, System.EventArgs e)
	{
		if( ui )
		{
			Destroy(ui);
		}
		ui = null;
		
		Accessory.RemarkOnNewClothing();
	}
}
