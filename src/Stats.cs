/*
 * Shows a HUD panel while its scene is active. It finds or adds a Scene component, creates the UI
 * from uiPrefab on activation and destroys it on deactivation.
 */
using UnityEngine;

public class Stats : MonoBehaviour
{
	private Scene myScene;
	
	public GameObject uiPrefab;
	
	private GameObject ui;

	// Use this for initialization
	void Start ()
	{
		myScene = Utl.GetOrAddComponent<Scene>(gameObject);
		myScene.OnSceneActivated += new DefaultHandler(OnSceneActivated);
		myScene.OnSceneDeactivated += new DefaultHandler(OnSceneDeactivated);
		
		// If the scene is already current when Start runs, its activation event has passed, so the
		// handler is called directly.
		if(SceneMgr.Instance && SceneMgr.Instance.GetCurrentScene() == myScene)
		{
			OnSceneActivated(null, null);
		}
	}
	
	void OnDestroy()
	{
		if(myScene)
		{
			myScene.OnSceneActivated -= new DefaultHandler(OnSceneActivated);
			myScene.OnSceneDeactivated -= new DefaultHandler(OnSceneDeactivated);
		}
	}
	
	void OnSceneActivated(object sender, System.EventArgs e)
	{
		ui = HUDMgr.Instance.CreateSceneUI(uiPrefab);
	}
	
	void OnSceneDeactivated(object sender, System.EventArgs e)
	{
		Destroy(ui);
	}
}
