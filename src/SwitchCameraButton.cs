/*
 * Hides itself at start unless more than one camera exists; otherwise its action asks the
 * Photobooth to flip cameras.
 */
using UnityEngine;

public class SwitchCameraButton : MonoBehaviour
{
	void Start()
	{
		if(!Photobooth.SceneInstance.HasSecondCamera())
		{
			gameObject.SetActive(false);
		}
	}
	
	public void SwitchCamera()
	{
		Photobooth.SceneInstance.SwitchCamTexture();
	}
}
