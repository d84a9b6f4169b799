using UnityEngine;
 
[RequireComponent (typeof (Camera))]
public class RenderTexScraper : MonoBehaviour {
	//This bypasses some issues with Unity integration and Android 4.2. Renders the current texture and then sets the image (passed oin by reference) to
	//begin reading the pixels from the texture into it. Hacky McHack McReady.
 
	public Texture2D TexToReadInto;
	public bool HasGrabbed;
	private RenderTexture _renderTex;
 
	// Use this for initialization
	void Start () {
		HasGrabbed  = false;
		Camera thisCam = gameObject.GetComponent<Camera> ();
		// Takes the camera's target texture once at Start; a later change of target texture is not
		// picked up.
		_renderTex = thisCam.targetTexture;
	}
	
	/// <summary>
	/// Copies the camera's target texture once after rendering; set HasGrabbed false to copy again
	/// on the next render.
	/// </summary>
	void OnPostRender() {
		if (!HasGrabbed)
		{
			RenderTexture.active = _renderTex;
		
			//Grab it into the listed texture
			TexToReadInto.ReadPixels(new Rect(0, 0, _renderTex.width, _renderTex.height), 0, 0, false);
			TexToReadInto.Apply();
		
			HasGrabbed = true;
		}
	}
	
	[ContextMenu("Scrape")]
	public void RedoScrape()
	{
		HasGrabbed = false;
	}
	
}
