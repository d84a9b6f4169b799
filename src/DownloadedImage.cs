/*
 * Fills this object's material with an image downloaded from a path found by dtaTag in the global
 * data file. Start installs a 4x4 placeholder texture and subscribes to data updates. Each update,
 * and a start after data is already finalized, restarts a single download coroutine that loads the
 * image into that placeholder.
 */
using UnityEngine;
using System.Collections;

public class DownloadedImage : MonoBehaviour
{
	public string dtaTag;
	
	void Start()
	{
		if(!DataMgr.Instance) return;
		
		renderer.material.mainTexture = new Texture2D(4, 4, TextureFormat.ARGB32, false);
		DataMgr.Instance.OnDataUpdated += new DefaultHandler(Instance_OnDataUpdated);
		
		if(DataMgr.Instance.hasFinalized)
		{
			StopAllCoroutines();
			StartCoroutine(UpdateImage());
		}
	}
	
	void OnDestroy()
	{
		if(!DataMgr.Instance) return;
		
		// Removing a newly built delegate works because delegate removal matches on target and
		// method.
		DataMgr.Instance.OnDataUpdated -= new DefaultHandler(Instance_OnDataUpdated);
	}
	
	void Instance_OnDataUpdated (object sender, System.EventArgs e)
	{
		StopAllCoroutines();
		
		StartCoroutine(UpdateImage());
	}
	
	private IEnumerator UpdateImage()
	{
		string path = DataMgr.Instance.GetFileArray("global").GetTaggedString(dtaTag);
		
		BeatniksDebugMgr.Log("Image: " + path);
		
		// An empty path or a download error leaves the placeholder texture unchanged.
		if(path == string.Empty) yield break;
		
		WWW www = new WWW(path);
		yield return www;
		
		if(www.error != null && www.error != string.Empty) yield break;
		
		www.LoadImageIntoTexture(renderer.material.mainTexture as Texture2D);
	}
}
