/*
 * Keeps a SpriteRenderer's sprite in step with SkinMgr's current skin: applied in Awake if the
 * manager exists, otherwise once SkinMgr.OnMgrCreated fires, then again on OnSkinChanged.
 */
using System;
using UnityEngine;

/// <summary>
/// Allows for easy sprite skinning.
/// </summary>
[ExecuteInEditMode]
public class SkinnedSprite : MonoBehaviour
{
	/// <summary>
	/// Indexed by the VisualSkins value cast to int, so it needs an entry for each skin.
	/// </summary>
	[EnumAttribute(typeof(VisualSkins))]
	public Sprite[] skins;
	
	/// <summary>
	/// Called on object init
	/// </summary>
	void Awake()
	{
		if (SkinMgr.Instance)
		{
			SkinMgr.Instance.OnSkinChanged += new DefaultHandler(Instance_OnSkinChanged);
			Instance_OnSkinChanged(null, null);
		}
		else
		{
			SkinMgr.OnMgrCreated += new DefaultHandler(SkinMgr_OnMgrCreated);
		}
	}

	void SkinMgr_OnMgrCreated (object sender, EventArgs e)
	{
		// Unsubscribing first stops a later OnMgrCreated from subscribing this component twice.
		SkinMgr.OnMgrCreated -= new DefaultHandler(SkinMgr_OnMgrCreated);
		SkinMgr.Instance.OnSkinChanged += new DefaultHandler(Instance_OnSkinChanged);
		Instance_OnSkinChanged(null, null);
	}
	
	void OnDestroy()
	{
		if (SkinMgr.Instance)
			SkinMgr.Instance.OnSkinChanged -= new DefaultHandler(Instance_OnSkinChanged);
		
		SkinMgr.OnMgrCreated -= new DefaultHandler(SkinMgr_OnMgrCreated);
	}
	
	void Instance_OnSkinChanged(object sender, EventArgs e)
	{
		VisualSkins skin = SkinMgr.Instance.currentSkin;
		this.GetComponent<SpriteRenderer>().sprite = skins[(int)skin];
	}
}
