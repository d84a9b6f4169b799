/*
 * Sets the y scale from the x scale and the screen aspect, once at Start, in edit mode too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SquareGUITexture : MonoBehaviour
{
	private void Start()
	{
		SquareResolution();
	}

	private void SquareResolution()
	{
		Vector3 localScale = transform.localScale;
		// On a 1920x1080 screen, an x scale of 0.1 gives a y scale of about 0.178; later resizes
		// are not followed.
		localScale.y = localScale.x * (float)Screen.width / (float)Screen.height;
		transform.localScale = localScale;
	}
}
