/*
 * Follows the same lifecycle as Closet: builds the prefab UI through HUDMgr on scene activation,
 * destroys it on deactivation and calls Accessory.RemarkOnNewClothing.
 */
using UnityEngine;

public class ClothingStore : MonoBehaviour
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
			OnSceneActivated(null, null);
		}
		// Clears the clothing "new" flag, which hides the matching city blinger once its profile
		// bool changes.
		CityNewBlinger.SetBlinger(CityNewBlinger.BlingerType.kClothing, false);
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
