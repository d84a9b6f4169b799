using UnityEngine;
using System;

/// <summary>
/// Manages global game skins that can be set and updated via the skins.xml file.
/// </summary>
[ExecuteInEditMode]
public class SkinMgr : MonoBehaviour
{
	/// <summary>
	/// Override skins?
	/// </summary>
	public static bool useDebugSkin;
	/// <summary>
	/// Debug skin we can use
	/// </summary>
	public static VisualSkins debugSkin;

	/// <summary>
	/// Any time a skin change occurs this callback is invoked
	/// </summary>
	public event DefaultHandler OnSkinChanged;

	/// <summary>
	/// Singleton
	/// </summary>
	public static event DefaultHandler OnMgrCreated;	// signal for object initializations that need to happen before skins are applied
	public static SkinMgr Instance						{ get; private set; }
	
	/// <summary>
	/// Debug change the skin
	/// </summary>
	public void ChangeSkin(string propPath)
	{
		if(this.OnSkinChanged != null)
		{
			this.OnSkinChanged(this, null);
		}
	}

	/// <summary>
	/// serializable class storing a skin texture, a skin's textures, and the list of skins used in skins.xml
	/// </summary>
	[Serializable]
	public class SkinTextures
	{
		[Serializable]
		public class SkinTexture
		{
			public string matName;
			public Material mat;
		}
		
		public SkinTexture[] materials;
	}
	/// <summary>
	/// Indexed by (int)VisualSkins, so the array needs one entry per enum value in enum order.
	/// </summary>
	[EnumAttribute(typeof(VisualSkins))]
	public SkinTextures[] textures;

	public VisualSkins currentSkin;

	[ScriptButton("Change Skin", "ChangeSkin")]
	public int changeSkinButton;

	/// <summary>
	/// Only written here; nothing in this class reads it.
	/// </summary>
	public static bool needsRefresh = false;

	/// <summary>
	/// Called on object init
	/// </summary>
	void Awake()
	{
		// A debug skin set by SetDebugSkin is static, so it overrides the date lookup for every
		// later SkinMgr.
		if (useDebugSkin)
		{
			currentSkin = debugSkin;
		}
		else
		{
			// Load the skin by date
			if (DataMgr.Instance)
			{
				DataArray skins = DataMgr.Instance.GetFileArray("skins");
				DataArray dates = skins.GetArrayWithTag("dates");

				int day = TimeMgr.Instance.GetCurrentDayOfMonthIndex();
				int month = TimeMgr.Instance.GetCurrentMonthIndex();
				
				bool setSkin = false;
				
				for (int i = 1 ; i < dates.GetNumNodes() ; ++i)
				{
					// Each dates entry is laid out as [skin index, [start month, start day], [end
					// month, end day]].
					DataArray date = dates.GetArray(i).GetArray(1);
					DataArray dateFinish = dates.GetArray(i).GetArray(2);
					
					int startMonth = date.GetInt(0);
					int startDay = date.GetInt (1);
					
					int endMonth = dateFinish.GetInt (0);
					int endDay = dateFinish.GetInt (1);
										
					
					// Checks start and end separately, so a range that wraps the year, such as
					// 12/20 to 1/5, never matches. The first matching entry wins.
					if (month < startMonth)
						continue;
					
					if (month == startMonth)
					{
						if (day < startDay)
							continue;
					}
					
					if (month > endMonth)			
						continue;
					
					if (month == endMonth)
					{
						if (day > endDay)
							continue;
					}
					
					currentSkin = (VisualSkins)dates.GetArray(i).GetInt(0);
					setSkin = true;
					break;
				}
				if (!setSkin)
					currentSkin = VisualSkins.Default;
			}
		}
		
		// Instance is set only after currentSkin is chosen, so OnMgrCreated listeners read the
		// final skin.
		Instance = this;
		
		if (OnMgrCreated != null)
			OnMgrCreated(null, null);
	}
	
	void Start()
	{
	}

	/// <summary>
	/// Not used anymore since this object persists now: clearing Instance on a switch would leave
	/// the persistent manager unreachable.
	/// </summary>
	void Instance_OnSceneAboutToSwitchConfirmed (object sender, EventArgs e)
	{
		if (SkinMgr.Instance == this)
			SkinMgr.Instance = null;
	}
	
	/// <summary>
	/// Called when this object is destroyed.  Persistence means this probably won't happen anymore.
	/// </summary>
	void OnDestroy()
	{
		if (SkinMgr.Instance == this)
			SkinMgr.Instance = null;
		if (SceneMgr.Instance)
			SceneMgr.Instance.OnSceneAboutToSwitchConfirmed -= new DefaultHandler(Instance_OnSceneAboutToSwitchConfirmed);
	}
	
	/// <summary>
	/// Get a given texture
	/// </summary>
	public Material GetTexture(VisualSkins skin, String mat)
	{
		// Throws when the skin has no entry in textures. Returns null when no name matches.
		SkinTextures skinMats = textures[(int)skin];
		foreach(SkinTextures.SkinTexture skinMat in skinMats.materials)
		{
			if(skinMat.matName == mat)
				return skinMat.mat;
		}
		return null;
	}

	/// <summary>
	/// Set the skin via debug
	/// </summary>
	public void SetDebugSkin(VisualSkins skin)
	{
		useDebugSkin = true;
		debugSkin = skin;
		currentSkin = skin;
		
		if (OnSkinChanged != null)
			OnSkinChanged(this, null);
	}
}
