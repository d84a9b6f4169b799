/*
 * Publishes itself as the static SceneInstance so buttons can reach it. It relays camera flips and
 * second-camera queries to CamTexture, and picture taking to the HUD.
 */
using UnityEngine;

public class Photobooth : MonoBehaviour
{
	public static Photobooth SceneInstance;
	
	public CamTexture camTexture;
	
	void Awake()
	{
		SceneInstance = this;
	}
	
	void OnDestroy()
	{
		// Cleared only while it still points here, so a newer registered instance is left in
		// place.
		if(SceneInstance == this)
		{
			SceneInstance = null;
		}
	}

	public void SwitchCamTexture()
	{
		camTexture.FlipCamera();
	}
	
	public bool HasSecondCamera()
	{
		return camTexture.CanChangeCamera();
	}
	
	public void TakePicture()
	{
		HUDMgr.Instance.TakeAPhoto();
	}
}
