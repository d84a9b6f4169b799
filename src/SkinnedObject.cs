using System;
using UnityEngine;

/// <summary>
/// Allows for dynamic activation and deactivation of objects based on the current SkinMgr skin selection
/// </summary>
[ExecuteInEditMode]
public class SkinnedObject : MonoBehaviour
{
	/// <summary>
	/// Holds a visibility flag per skin, indexed by (int)VisualSkins. It must be as long as the
	/// enum.
	/// </summary>
	[EnumAttribute(typeof(VisualSkins))]
	public bool[] skins;
	
	public GameObject[] targets;
	
	public bool affectSelf = true;
	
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
			// if the skin mgr hasn't been initialized we need to wait for it to be and then finish the initialization
			SkinMgr.OnMgrCreated += new DefaultHandler(SkinMgr_OnMgrCreated);
		}
	}

	void SkinMgr_OnMgrCreated (object sender, EventArgs e)
	{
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
		// If the object deactivates itself here, it stays subscribed and can be reactivated by a
		// later skin change.
		if(affectSelf)
			this.gameObject.SetActive(skins[(int)skin]);
		
		foreach(GameObject target in targets)
			target.SetActive(skins[(int)skin]);
	}
}
