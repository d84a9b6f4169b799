/*
 * Button action that forwards a photo request to the current Photobooth scene instance.
 */
using UnityEngine;

public class PhotoButton : MonoBehaviour
{
	public void TakePhoto()
	{
		Photobooth.SceneInstance.TakePicture();
	}
}
