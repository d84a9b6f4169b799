using UnityEngine;
using System;

/// <summary>
/// Allows for dynamic switching of materials
/// </summary>
[ExecuteInEditMode]
public class SkinnedMaterial : MonoBehaviour
{
	/// <summary>
	/// Holds per-skin material names, indexed by (int)VisualSkins.
	/// </summary>
	[EnumAttribute(typeof(VisualSkins))]
	public string[] skins;

	[HideInInspector]
	public VisualSkins currentSkin;
	
	/// <summary>
	/// Called on object init
	/// </summary>
	void Awake()
	{
		if (SkinMgr.Instance)
		{
			SkinMgr.Instance.OnSkinChanged += new DefaultHandler(Instance_OnSkinChanged);
			// Applied at once so the object is correct before any skin change happens.
			Instance_OnSkinChanged(null, null);
		}
		else
		{
			// if the skin mgr hasn't been initialized we need to wait for it to be and then finish the initialization
			SkinMgr.OnMgrCreated += new DefaultHandler(SkinMgr_OnMgrCreated);
		}
	}

	void SkinMgr_OnMgrCreated (object sender, EventArgs e)
	{
		// Removes itself so it runs only once, even if another SkinMgr is created later.
		SkinMgr.OnMgrCreated -= new DefaultHandler(SkinMgr_OnMgrCreated);
		SkinMgr.Instance.OnSkinChanged += new DefaultHandler(Instance_OnSkinChanged);
		Instance_OnSkinChanged(null, null);
	}
	
	/// <summary>
	/// Called on object destruction
	/// </summary>
	void OnDestroy()
	{
		if (SkinMgr.Instance)
			SkinMgr.Instance.OnSkinChanged -= new DefaultHandler(Instance_OnSkinChanged);
		
		SkinMgr.OnMgrCreated -= new DefaultHandler(SkinMgr_OnMgrCreated);
	}
	
	void Instance_OnSkinChanged(object sender, EventArgs e)
	{
		VisualSkins skin = SkinMgr.Instance.currentSkin;

		// set material based on current skin
		SetSkin(skin);
	}
	
	public void Clear()
	{
		this.renderer.sharedMaterial = null;
	}
	
	/// <summary>
	/// Sets the materials given the skin provided
	/// </summary>
	public void SetSkin(VisualSkins skin)
	{
		// A name that is not found gives a null sharedMaterial.
		this.renderer.sharedMaterial = SkinMgr.Instance.GetTexture(skin, skins[(int)skin]);
		currentSkin = skin;
	}
}
