/*
 * Shows a device camera feed as this object's renderer texture, sized to fill the orthographic
 * game camera's view. Start subscribes to scene activation events and picks a front-facing camera
 * if there is one, while remembering a back-facing name. It then starts playback and enables
 * per-frame fitting. Update re-fits scale, rotation and mirroring each frame once initialized.
 * Scene, pause, quit and destroy callbacks start or stop the same WebCamTexture, and FlipCamera
 * swaps its device between the two remembered cameras.
 */
using UnityEngine;
using System.Collections;

public class CamTexture : MonoBehaviour
{
	public Scene myScene;
	
	private WebCamDevice[] cams;
	private string camname;
	private string frontFaceName;
	private string backFaceName = string.Empty;
	private float width;
	private float height;
	private WebCamTexture wctex;
	public Camera gameCamera;
	private bool frontFacing = false;
	private bool initialized = false;
	
	// Use this for initialization
	IEnumerator Start ()
	{
		myScene.OnSceneActivated += new DefaultHandler(Instance_OnSceneActivated);
		myScene.OnSceneDeactivated += new DefaultHandler(Instance_OnSceneDeactivated);
		
		// orthographicSize is half the view height, so doubling gives the world height; size 5
		// with aspect 1.5 gives a 10 by 15 quad.
		height = gameCamera.orthographicSize * 2;
		width = height * gameCamera.aspect;
		transform.localScale = new Vector3(width, height, 1.0f);
		
		cams = WebCamTexture.devices;
		
		if(cams.Length == 0)
		{
			wctex = new WebCamTexture();
			yield break;
		}
		
		// If several cameras face the same way, the last one of each kind in the list is the one
		// kept.
		for(int i = 0; i < cams.Length; i++)
		{
			if(cams[i].isFrontFacing)
			{
				camname = cams[i].name;
				frontFaceName = cams[i].name;
				frontFacing = true;
			}
			else
			{
				backFaceName = cams[i].name;
			}
		}
		
		wctex = new WebCamTexture(camname);
		
		BeatniksDebugMgr.Log(wctex.deviceName);
		
		renderer.material.mainTexture = wctex;
		wctex.Play();
		
		// initialized gates UpdateTransform, so Update does nothing until the texture exists and
		// Play has been called.
		initialized = true;
		UpdateTransform();
		
		yield break;
	}
	
	void Update()
	{
		UpdateTransform();
	}
	
	void UpdateTransform()
	{
		if(!initialized) { return; }
		float camHeight = gameCamera.orthographicSize * 2;
		width = camHeight * gameCamera.aspect;
		
		// Height follows the feed's aspect, not the screen's: a 640 by 480 feed across a 15 unit
		// width gives 11.25 units.
		height = width * ((float)wctex.height / (float)wctex.width);
		
		// Sizes of 16 or less are treated as no feed yet, and rotation and scale keep their
		// previous values.
		if(wctex.width > 16 && wctex.height > 16)
		{
			transform.rotation = Quaternion.AngleAxis(wctex.videoRotationAngle, Vector3.back);
			
			float yscale = wctex.videoVerticallyMirrored ? -1.0f : 1.0f;
			// A front-facing feed is mirrored horizontally by a negative x scale, and a vertically
			// mirrored feed is flipped back by a negative y scale.
			float xscale = frontFacing ? -1.0f : 1.0f;
			
			transform.localScale = new Vector3(xscale * width, yscale * height, 1.0f);
		}
		else
		{
			Debug.Log("No video feed");
		}
		
		// position it behind the game camera
		Vector3 gcamPos = gameCamera.transform.position;
		// The quad follows the camera in x and y but keeps its own depth.
		gcamPos.z = transform.position.z;
		transform.position = gcamPos;
	}
	
	void Instance_OnSceneActivated (object sender, System.EventArgs e)
	{
		if(wctex) wctex.Play();
	}

	void Instance_OnSceneDeactivated (object sender, System.EventArgs e)
	{
		if(wctex) wctex.Stop();
	}
	
	void OnPause(bool paused)
	{
		if(!wctex) return;
		
		if(!paused)
		{
			wctex.Play();
		}
		else
		{
			wctex.Stop();
		}
	}
	
	void OnApplicationQuit() 
	{
		if(!wctex) return;
		
		wctex.Stop();
	}
	
	void OnDestroy()
	{
		if(!wctex) return;
		
		wctex.Stop();
		
		// After stopping, the texture object itself is destroyed along with this component.
		Destroy(wctex);
	}
	
	public void FlipCamera()
	{
		if(!wctex)
		{
			return; // no camera chosen?
		}
		
		// ensure that we can flip it first!
		if(frontFacing)
		{
			// The switch to the back camera happens only when one was found; otherwise frontFacing
			// stays true and only a message is logged.
			if(backFaceName != string.Empty)
			{
				wctex.Stop();
				wctex.deviceName = backFaceName;
				wctex.Play();
				frontFacing = false;
			}
			else
			{
				BeatniksDebugMgr.Log("no back face!");
			}
		}
		else
		{
			wctex.Stop();
			wctex.deviceName = frontFaceName;
			wctex.Play();
			frontFacing = true;
		}
		
		// Re-running the fit at once applies the mirroring for the new frontFacing value.
		UpdateTransform();
	}
	
	public bool CanChangeCamera()
	{
		// Flipping is offered only when more than one camera device was listed in Start.
		return cams.Length > 1;
	}
}
