using UnityEngine;

/// <summary>
/// Fits scene cameras with the food-buff image effects. An effect is added switched off; Scene turns
/// it on while its buff runs.
/// </summary>
public class EffectsMgr : MonoBehaviour
{
	public static EffectsMgr Instance { get; private set; }

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public void AddGrayscale(Camera cam)
	{
		if (cam && !cam.GetComponent<GrayscaleEffect>())
		{
			cam.gameObject.AddComponent<GrayscaleEffect>().enabled = false;
		}
	}

	public void AddSepiaTone(Camera cam)
	{
		if (cam && !cam.GetComponent<SepiaToneEffect>())
		{
			cam.gameObject.AddComponent<SepiaToneEffect>().enabled = false;
		}
	}
}
