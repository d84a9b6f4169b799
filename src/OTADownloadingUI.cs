/*
 * Each frame copies the asset download progress from OTAAssetMgr into the fill bar.
 */
using UnityEngine;

public class OTADownloadingUI : MonoBehaviour 
{
	public UI2DSprite fillBar;
	public UILabel label;

	void Start()
	{
		fillBar.fillAmount = 0;
	}

	void Update ()
	{
		fillBar.fillAmount = OTAAssetMgr.Instance.GetProgress();
	}
}
