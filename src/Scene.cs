/*
 * Scene behaviour for one loaded scene. Awake makes sure the Focusable and CameraNavigator
 * components exist and raises the static OnSceneLoaded event. Start subscribes to countdown timer
 * events that switch grayscale and sepia effects on the scene camera, starts audio, reads this
 * scene type's light-logo flag from data and creates the scene's HUD objects. SetSceneActive later
 * toggles the object, focus registration and the activation events, and reapplies camera effects
 * from saved buff time. Audio is deferred until over-the-air assets finish loading, and OnDestroy
 * removes the event subscriptions made in Start.
 */
using UnityEngine;
using System;

public class Scene : MonoBehaviour {
	
	/// <summary>
	/// These names are compared against countdown timer names in the timer handlers and used as
	/// buff keys in saved local data in SetSceneActive, so both must match the same strings.
	/// </summary>
	const string grayscaleBuff = "grayscale_food_buff";
	const string sepiaBuff = "sepia_food_buff";
	const string useLightDta = "use_light_logo";
	
	public Transform beatnikTrans;
	public Camera sceneCam;
	[HideInInspector]
	public int sceneSlot;
	public string sceneType;
	/// <summary>
	/// Static, so one handler list is shared by every Scene; Awake raises it with the new scene as
	/// sender and null arguments.
	/// </summary>
	public static DefaultHandler OnSceneLoaded = null;
	public DefaultHandler OnSceneActivated = null;
	public DefaultHandler OnSceneDeactivated = null;
	public bool usesFocusMgr = true;
	public bool canBeatniksTalk = false;
	public int beatnikConversationThreshold;
	public bool useCameraEffects = true;
	public Focusable focusable;
	public bool persistentUseCam = false;
	/// <summary>
	/// Written only by SetPersistentScene; while true, UpdateAudio leaves the current music and
	/// ambience untouched.
	/// </summary>
	private bool isPersistentScene = false;
	
	//Audio properties
	public bool allowMusicToasts = true;
	public bool allowToasts = true;
		
	public string bgmName = string.Empty;
	[Range(0.0f, 1.0f)] public float bgmVol = 1.0f;
	public bool bgmLoop = true;
	public bool cacheBgmPosition = true;
	
	public string ambientName = string.Empty;
	[Range(0.0f, 1.0f)] public float ambientVol = 1.0f;
	
	[HideInInspector]
	public CameraNavigator cameraNavigator;
	
	/// <summary>
	/// Guard for Reload: once set, later Reload calls on this instance do nothing.
	/// </summary>
	private bool hasReloaded = false;

	/// <summary>
	/// Indexed by the integer value of the current skin; when non-empty it replaces bgmName each
	/// time UpdateAudio runs.
	/// </summary>
	[EnumAttribute(typeof(VisualSkins))]
	public string[] audioSkins;
	
	private bool useLightLogo = false;

	public GameObject[] sceneUI = null;
	
	void Awake()
	{
		// The component is found or added here so SetSceneActive can register it with FocusMgr;
		// with usesFocusMgr false, focusable keeps its inspector value and is never registered.
		if(usesFocusMgr)
			focusable = Utl.GetOrAddComponent<Focusable>(gameObject);
		if(sceneCam)
			cameraNavigator = Utl.GetOrAddComponent<CameraNavigator>(sceneCam.gameObject);
		if(OnSceneLoaded != null)
			OnSceneLoaded(this, null);
		
	}
		
	void Start()
	{
		// Subscribes only when camera effects are used; OnDestroy checks the same condition so
		// every added handler is removed.
		if(TimeMgr.Instance && useCameraEffects)
		{
			TimeMgr.Instance.OnCountdownTimerStarted += Instance_OnCountdownTimerStarted;
			TimeMgr.Instance.OnCountdownTimerComplete += Instance_OnCountdownTimerComplete;
		}

        UpdateAudio();
        if (OTAAssetMgr.Instance)
            OTAAssetMgr.Instance.OnLoadComplete += OTA_OnLoadComplete;

        if (DataMgr.Instance)
        {
            // Walks scenes file, then the "scenes" section, then the entry tagged with sceneType,
            // and reads the flag with false as its fallback.
            DataArray scenesData = DataMgr.Instance.GetFileArray("scenes");
            DataArray scenesSectionData = scenesData.GetArrayWithTag("scenes");
            DataArray sceneTypeData = scenesSectionData.GetArrayWithTag(sceneType);
            useLightLogo = sceneTypeData.GetTaggedBool(Scene.useLightDta, false);
        }

        if (sceneUI != null)
        {
            for (int i = 0; i < sceneUI.Length; ++i)
            {
                HUDMgr.Instance.CreateSceneUI(sceneUI[i]);
            }
        }

	}
	
	void Instance_OnCountdownTimerStarted (object o, string timer)
	{
		// Grayscale and sepia are handled separately, so both can be on at once; any other timer
		// name is ignored.
		if(timer == grayscaleBuff)
		{
			sceneCam.GetComponent<GrayscaleEffect>().enabled = true;
		}
		else if(timer == sepiaBuff)
		{
			sceneCam.GetComponent<SepiaToneEffect>().enabled = true;
		}
		
	}
	
	void Instance_OnCountdownTimerComplete (object o, string timer)
	{
		if(timer == grayscaleBuff)
		{
			sceneCam.GetComponent<GrayscaleEffect>().enabled = false;
		}
		else if(timer == sepiaBuff)
		{
			sceneCam.GetComponent<SepiaToneEffect>().enabled = false;
		}
		
	}
	
	public void SetPersistentScene(bool isPersistentScene)
	{
		this.isPersistentScene = isPersistentScene;
		
		if(!sceneCam)
			return;
		
		// A persistent scene hides its camera unless persistentUseCam is set; a non-persistent
		// scene always gets its camera re-enabled.
		if(isPersistentScene && !persistentUseCam)
		{
			sceneCam.gameObject.SetActive(false);
		}
		else
		{
			sceneCam.gameObject.SetActive(true);
		}
	}

	public void SetSceneActive(bool active)
	{
		gameObject.SetActive(active);
		
		if(active)
		{
			if(usesFocusMgr) 
				FocusMgr.Instance.RegisterFocusable(focusable);
			if(OnSceneActivated != null)
				OnSceneActivated(this, null);
		}
		else
		{
			if(usesFocusMgr) 
				FocusMgr.Instance.UnregisterFocusable(focusable);
			if(OnSceneDeactivated != null)
				OnSceneDeactivated(this, null);
		}
		
		// Runs on both activation and deactivation. Effects are added to the camera and enabled
		// when saved remaining buff time is above zero, so a buff started while this scene was
		// inactive shows on return; turning them off is left to the timer-complete handler.
		if(useCameraEffects)
		{
			EffectsMgr.Instance.AddGrayscale(sceneCam);
			EffectsMgr.Instance.AddSepiaTone(sceneCam);
			
			if(SaveData.Instance && SaveData.Instance.GetPrivateData().GetLocalData().GetBuffTime(grayscaleBuff) > 0.0f)
			{
				sceneCam.GetComponent<GrayscaleEffect>().enabled = true;
			}
			if(SaveData.Instance && SaveData.Instance.GetPrivateData().GetLocalData().GetBuffTime(sepiaBuff) > 0.0f)
			{
				sceneCam.GetComponent<SepiaToneEffect>().enabled = true;
			}
		}
	}
	
	public void Reload()
	{
		// The flag is set after the reload request, so any later call on this instance returns
		// here.
		if (hasReloaded) return;
		SceneMgr.Instance.ReloadActiveScene();
		hasReloaded = true;
	}
	
	
	public void OnDestroy()
	{
		if(TimeMgr.Instance && useCameraEffects)
		{
			TimeMgr.Instance.OnCountdownTimerStarted -= Instance_OnCountdownTimerStarted;
			TimeMgr.Instance.OnCountdownTimerComplete -= Instance_OnCountdownTimerComplete;
		}

		if (OTAAssetMgr.Instance)
			OTAAssetMgr.Instance.OnLoadComplete -= OTA_OnLoadComplete;
	}
	
	public void SetBGM(string bgmName)
	{
		this.bgmName = bgmName;
		// Passes true as the second argument where UpdateAudio passes false; the loop setting
		// comes from bgmLoop.
		AudioMgr.Instance.SetBGM(bgmName, true, bgmLoop);
	}
	
	public bool CacheBGMPosition()
	{
		return cacheBgmPosition;
	}
	
	public bool IsMinigameScene()
	{
		Minigame minigame = GetComponent<Minigame>();
		
		// A scene with no Minigame component, or with one whose isActuallyAMinigame is false,
		// returns false.
		return minigame != null && minigame.isActuallyAMinigame;
	}

	public bool UseLightLogo()
	{
		return useLightLogo;
	}
	
	#region Loading Code

	void OTA_OnLoadComplete(object sender, EventArgs args)
	{
		UpdateAudio();
	}

	/// <summary>
	/// Set the ambient and background audio being played
	/// </summary>
	private void UpdateAudio()
	{
		if (isPersistentScene)
			return;
		if (!AudioMgr.Instance)
			return;
		// Audio waits until over-the-air assets have loaded, which needs the asset manager;
		// OTA_OnLoadComplete runs this method again when they finish.
		if (!OTAAssetMgr.Instance || !OTAAssetMgr.Instance.IsDone())
			return;

		// Example: if the current skin has integer value 2, bgmName becomes audioSkins[2] before
		// playback starts.
		if (audioSkins != null && audioSkins.Length > 0)
			bgmName = audioSkins[(int) SkinMgr.Instance.currentSkin];

		AudioMgr.Instance.SetBGM(bgmName, false, bgmLoop);
		AudioMgr.Instance.SetAmbient(ambientName, true);
		AudioMgr.Instance.SetVolumes(bgmVol, ambientVol);
	}
	
	#endregion
}
