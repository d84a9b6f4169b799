/*
 * Drives the title screen from launch to gameplay. It shows the logos once and loads the local
 * save. When play is pressed it authenticates, fetches config and the cloud save, settles which
 * save to use (asking the player on a conflict), then loads content bundles and hands off to the
 * first game scene. Control passes through chained callbacks, each calling the next step on
 * success or failure, while fields such as the two saves, the chosen save and the config string
 * carry state between them. A failed download falls back to cached content, and if that also fails
 * the title buttons return so play can be retried.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class Title : MonoBehaviour {

    /// <summary>
    /// Loaded in Start from the device. It is compared against the cloud copy and kept whenever the
    /// cloud one is fresh, or comes from this device and is not newer.
    /// </summary>
    private PrivateSaveData localPrivateSave;
    private PrivateSaveData cloudPrivateSave;
    /// <summary>
    /// The save the player ends up with. It is applied to the save manager only once content and
    /// config are ready.
    /// </summary>
    private PrivateSaveData selectedSave;

    /// <summary>
    /// Set once the bundle URLs arrive, so a later retry skips refetching them and loads directly.
    /// </summary>
    private bool gotAssetBundleURLs = false;
    private bool savePicked = false;
    /// <summary>
    /// Records that the first-press analytics event was sent, so the flag can be written into the
    /// chosen save once the game starts.
    /// </summary>
    private bool setStartPressed = false;
    
    /// <summary>
    /// Server config text. It stays null when the fetch fails, which makes startup apply the cached
    /// config instead.
    /// </summary>
    private string configString = null;

    public GameObject onlineButtonPrefab;
    private GameObject onlineButton;

    public GameObject netWheel;

    public GameObject cloudSaveUIPrefab;
    private CloudSaveUI cloudSaveUI;

    public GameObject downloadingUIPrefab;
    private OTADownloadingUI downloadingUI;

    public GameObject[] logos;

    public GameObject sceneRoot;

    public Animator titleAnimator;
    public string titleScreenClearAnim;
    public string titleScreenRestoreAnim;

    public Transform uiRoot;

    /// <summary>
    /// Prevents subscribing the authentication handlers twice, since both Start and PlayOnline
    /// attach them.
    /// </summary>
    private bool authenticationHandlersAttached = false;
    public GameObject achievementButton;

    void Awake()
    {
		// Hiding the scene already in Awake keeps it from showing for a frame before Start begins
		// the logo sequence.
		bool hasSeenLogos = (PlayerPrefs.GetInt("has_seen_logos", 0) == 0 ? false : true);
        if (!hasSeenLogos) {
            sceneRoot.SetActive(false);
        }

        // Stays hidden until Start has finished the logos and built the title UI.
        achievementButton.SetActive(false);
    }
	
	IEnumerator Start () {
		bool hasSeenLogos = (PlayerPrefs.GetInt("has_seen_logos", 0) == 0 ? false : true);
		if (!hasSeenLogos) {
			sceneRoot.SetActive(false);
			// Each logo stays up for two seconds, so three logos delay the title by six seconds.
			// The flag written afterwards makes later launches skip them.
			for (int i = 0; i < logos.Length; ++i) {
				logos[i].SetActive(true);
				
				yield return new WaitForSeconds(2f);
				logos[i].SetActive(false);
			}
			sceneRoot.SetActive(true);
			PlayerPrefs.SetInt("has_seen_logos", 1);
		}
		
		// Start the title theme song here so it starts after the logos are done
		audio.Play();
		
		// Attached here as well as in PlayOnline; the guard flag keeps it to a single
		// subscription.
		AttachAuthenticationHandlers();

		// We can still load the local save while logging in
		localPrivateSave = new PrivateSaveData();
		// Without a save manager, the local save stays as the empty new instance.
		if( SaveData.Instance )
		    SaveData.Instance.GetLocalSave(ref localPrivateSave);

        Analytics.Instance.PostEventWithTimestamp("welcomescreen_visible");

		netWheel.SetActive(false);

        // Spawned at runtime under the UI root. PlayOnline hides it, and the final failure handler
        // shows it again.
        onlineButton = CreateSceneUI(onlineButtonPrefab);

        achievementButton.SetActive(true);
	}

    public void PlayOnline()
    {
		TitleClickSFX.Instance.ClickOn();

        netWheel.SetActive(true);

        // The event is posted on each press until StartGameCoroutine writes this flag into the
        // chosen save.
        if (!localPrivateSave.GetLocalData().GetValue("play_button_pressed_first_time", false))
        {
            Analytics.Instance.PostEventWithTimestamp("play_button_pressed");
            setStartPressed = true;
        }

        // When already signed in, the success handler runs straight away with null arguments,
        // which it ignores.
        if (DingoMgr.Instance.IsAuthenticated())
        {
            // Logged in means that we can actually go to next stage of login.
            Instance_OnAuthenticationSucceeded(null, null);
        }
        else
        {
            AttachAuthenticationHandlers();
            DingoMgr.Instance.Authenticate();
        }

        onlineButton.SetActive(false);

        achievementButton.SetActive(false);

        // The clear animation plays as the flow starts; AssetBundleCriticalError plays the restore
        // animation if loading fails.
        titleAnimator.Play(titleScreenClearAnim);
    }

    private void AttachAuthenticationHandlers()
    {
        if( authenticationHandlersAttached )
		    return;

        DingoMgr.Instance.OnAuthenticationSucceeded += Instance_OnAuthenticationSucceeded;
        DingoMgr.Instance.OnAuthenticationFailed += Instance_OnAuthenticationFailed;

        authenticationHandlersAttached = true;
    }

    private void DetachAuthenticationHandlers()
    {
        if( !authenticationHandlersAttached)
            return;
        
        // The manager may already be gone during teardown, so each unsubscribe checks it first.
        if (DingoMgr.Instance)
            DingoMgr.Instance.OnAuthenticationSucceeded -= Instance_OnAuthenticationSucceeded;
        if (DingoMgr.Instance)
            DingoMgr.Instance.OnAuthenticationFailed -= Instance_OnAuthenticationFailed;

        authenticationHandlersAttached = false;
    }
	
	void Instance_OnAuthenticationSucceeded (object sender, EventArgs e)
	{
        // Detaching first means a later PlayOnline attaches fresh handlers, so a repeated event is
        // not handled twice.
        DetachAuthenticationHandlers();

        // Both the success and the error callback go on to fetch the cloud save, so a config
        // failure does not block play.
        DingoMgr.Instance.FetchConfigData(() => { SaveData.Instance.GetCloudSave(CloudSavesReady); },
                                          (string error) => { SaveData.Instance.GetCloudSave(CloudSavesReady); } );
	}

    void Instance_OnAuthenticationFailed (object sender, EventArgs e)
	{
        DetachAuthenticationHandlers();

        // continue even if online services are unavailable
        SaveData.Instance.GetCloudSave(CloudSavesReady);
	}
	
	private void CloudSavesReady(PrivateSaveData privateData)
	{
		cloudPrivateSave = privateData;
		ResolveSaves();
	}
	
	/// <summary>
	/// A null cloud save leaves everything as it is, including the spinning wheel. A cloud save
	/// from another device, or with a later app time, asks the player to choose. For example, with
	/// equal device ids, a cloud time of 100 and a local time of 90 shows the conflict UI.
	/// </summary>
	private void ResolveSaves()
	{
		if (cloudPrivateSave != null) {
            netWheel.SetActive(false);

			if ( cloudPrivateSave.IsFreshData() ) {
				SaveSelectionConfirmed(localPrivateSave);
			}
			else if ( cloudPrivateSave.GetLocalData().GetDeviceId() != localPrivateSave.GetLocalData().GetDeviceId() ) {
				DisplayConflictUI();
            }
            else if ( cloudPrivateSave.GetLocalData().GetLastAppTime() > localPrivateSave.GetLocalData().GetLastAppTime() ) {
                DisplayConflictUI();
            }
            else {
                SaveSelectionConfirmed(localPrivateSave);
            }
		}
	}
	
	private void DisplayConflictUI()
	{
        // The UI is built once and reused; later calls only reactivate it.
        if( !cloudSaveUI )
        {
            cloudSaveUI = CreateSceneUI(cloudSaveUIPrefab).GetComponent<CloudSaveUI>();
        }
		else
        {
            cloudSaveUI.gameObject.SetActive(true);
        }

        // Subscribed on every display. The handler removes it again, so at most one subscription
        // is active per showing.
        cloudSaveUI.OnSaveSelected += Instance_OnSaveSelected;
		cloudSaveUI.SetLocalSave(localPrivateSave);
		cloudSaveUI.SetCloudSave(cloudPrivateSave);
	}

    void Instance_OnSaveSelected (object sender, PrivateSaveData data)
    {
        if (cloudSaveUI)
        {
            cloudSaveUI.OnSaveSelected -= Instance_OnSaveSelected;
            cloudSaveUI.gameObject.SetActive(false);
        }

		string confirmationLabel = string.Empty;
		bool showConfirmation = false;

		// Casting to object forces a reference comparison. This tells which of the two exact
		// instances the UI passed back, regardless of any equality operator on the type.
		if ( ((object)data == (object)localPrivateSave) ) {
			confirmationLabel = "title_confirm_local_save";
			showConfirmation = true;
		}
		else if ( ((object)data == (object)cloudPrivateSave) ) {
			confirmationLabel = "title_confirm_cloud_save";
			// Choosing the cloud save asks for confirmation only if the local save holds real data
			// that would be replaced.
			if ( !localPrivateSave.IsFreshData() ) {
				showConfirmation = true;
			}
		}

		if (showConfirmation) {
            GameObject dialogObj = HUDMgr.Instance.CreateGenericDialog(HUDMgr.Instance.GetPositiveDialogPrefab(true));
            GenericDialogUI dialog = dialogObj.GetComponent<GenericDialogUI>();

            dialog.SetTitleToken("title_confirm_save_title");
            dialog.SetDescriptionToken(confirmationLabel);

            // Disable close
            dialog.ConfigureLeftButton(false, null, null);
            dialog.ConfigureRightButton(false, null, null);

            // Confirming proceeds with the chosen save. Closing the dialog instead reopens the
            // conflict UI so the player can pick again.
            dialog.ConfigureCenterButton(true, TextDataMgr.Instance.GetString("text_confirm"), () => {
                TitleClickSFX.Instance.ClickOn();
                SaveSelectionConfirmed(data);
            });

            dialog.SetCloseCallback( () => {
                TitleClickSFX.Instance.ClickOff();
                DisplayConflictUI();
            });
		}
		else
		{
			SaveSelectionConfirmed(data);
		}
	}
	
	/// <summary>
	/// If the URLs were already fetched, loading starts straight away; otherwise they are fetched
	/// first. A retry after a failure reuses the stored URLs.
	/// </summary>
	private void SaveSelectionConfirmed(PrivateSaveData data)
	{
		selectedSave = data;

        ShowDownloadingUI();

		if ( gotAssetBundleURLs ) {
			LoadAssetBundlesFromData();
		}
		else {
			GetAssetBundleURLsAndDownload();
		}
	}

    private void ShowDownloadingUI()
    {
        if( !downloadingUI)
        {
            downloadingUI = CreateSceneUI(downloadingUIPrefab).GetComponent<OTADownloadingUI>();
        }
        else
        {
            downloadingUI.gameObject.SetActive(true);
        }
    }
	
	private void GetAssetBundleURLsAndDownload()
	{
		// On failure the config string is cleared and content loads from cache with the critical
		// handler, since there are no URLs to download from.
		DingoMgr.Instance.FetchUnauthenticatedConfigData(
			(string config, JSONNode assets) => {
				configString = config;
				SetAssetBundleURLs(assets);
				// Set even when SetAssetBundleURLs caught an exception and cleared the bundle
				// data.
				gotAssetBundleURLs = true;
				LoadAssetBundlesFromData();
			},
			(string error) => {
				BeatniksDebugMgr.LogError(error);
				configString = null;
				LoadAssetBundlesFromCache();
			}
		);
	}
	
	private void LoadAssetBundlesFromData()
	{
		// This is the network-first load. Its error handler retries from cache, and the cache
		// load's own error handler is the final failure step.
		OTAAssetMgr.Instance.DontForceCachedLoad();
		OTAAssetMgr.Instance.LoadContent(LoadedAssetBundles, AssetBundleError);
	}
	
	private void LoadAssetBundlesFromCache()
	{
        BeatniksDebugMgr.Log("Forcing cached load");
		OTAAssetMgr.Instance.ForceCachedLoad();
		OTAAssetMgr.Instance.LoadContent(LoadedAssetBundles, AssetBundleCriticalError);
	}
	
	private void LoadedAssetBundles()
	{
		StartGame();
	}
	
	private void AssetBundleError()
	{
		// The partial download is cancelled before the cached retry starts.
		OTAAssetMgr.Instance.CancelCurrentDownload();
		LoadAssetBundlesFromCache();
	}
	
	/// <summary>
	/// Last step of the failure chain. It reports disk-full when an IO error occurred and a
	/// download failure otherwise, then restores the title buttons and animation so PlayOnline can
	/// run again.
	/// </summary>
	private void AssetBundleCriticalError()
	{
		OTAAssetMgr.Instance.CancelCurrentDownload();

        if (OTAAssetMgr.Instance.HadIOError())
        {
            BeatniksErrorHandler.ReportError(BeatniksErrorCode.OTA_DiskFullError);
        }
        else
        {
            BeatniksErrorHandler.ReportError(BeatniksErrorCode.OTA_DownloadFailure);
        }

		downloadingUI.gameObject.SetActive(false);

        onlineButton.SetActive(true);

        achievementButton.SetActive(true);

        titleAnimator.Play(titleScreenRestoreAnim);
	}
	
	/// <summary>
	/// Applies the server config to the data files for the active test groups. If that fails, the
	/// files are reloaded and the cached modification is applied. Only on success is the config
	/// stored in device data for later cached use.
	/// </summary>
	private IEnumerator UpdateConfigData(string config)
	{
        List<string> abGroups = GetABGroups();
		bool success = DataMgr.Instance.ModifyDataFile(config, abGroups);
		if (!success) {
			// Configuration error! Wrecked the data!
			BeatniksDebugMgr.LogError("Loading server config unsuccessful");
			DataMgr.Instance.ReloadDataFiles(false);
            DataMgr.Instance.ApplyCachedModification(abGroups);
		} else {
            SaveData.Instance.GetDeviceData().SetConfigModification(config);
		}

        yield break;
	}
	
	private IEnumerator UpdateConfigDataFromCache()
	{
		// Reapplies the previously stored config modification when no server config arrived.
		List<string> abGroups = GetABGroups();
		DataMgr.Instance.ApplyCachedModification(abGroups);
        
        DataMgr.Instance.FinalizeData();

        yield break;
    }
	
	public void StartGame()
	{
		// An existing loading screen means startup is already under way, so a second call does
		// nothing.
		if (LoadingScreen.Instance) {
			return;
		}
		
		StartCoroutine(StartGameCoroutine());
	}
	
	private IEnumerator StartGameCoroutine()
	{
		SceneMgr.Instance.LoadPersistentScenes();
		
		// Loading the persistent scenes brings up the loading screen later, so this waits frame by
		// frame until it exists.
		while (LoadingScreen.Instance == null) {
			yield return new WaitForEndOfFrame();
		}
		
		LoadingScreen.Instance.Show();

		// Two frames let the loading screen render before the config work begins.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		if (configString == null) {
			yield return StartCoroutine(UpdateConfigDataFromCache());
		} else {
			yield return StartCoroutine(UpdateConfigData(configString));
		}
		
		// Config is complete, finalize data load
		DataMgr.Instance.FinalizeData();
        
        // Apply selected save to the save manager then proceed
		SaveData.Instance.SetSave(selectedSave);
        GoToStartScene();

        onlineButton.SetActive(false);

        achievementButton.SetActive(false);

        // The flag is written into the save just applied, so the first-press event is not posted
        // again for that save.
        if (setStartPressed)
        {
            SaveData.Instance.GetPrivateData().GetLocalData().SetValue("play_button_pressed_first_time", true);
        }
	}

    private void GoToStartScene()
    {
        // Without a current character, the player goes to the intro, or to the character creator
        // once the intro has been watched.
        if (BeatnikMgr.Instance.currentBeatnik == null)
        {
            if (SaveData.Instance.GetPrivateData().GetLocalData().GetValue("intro_watched", false))
            {
                SceneMgr.Instance.GoToScene("beatnik_creator");
            }
            else
            {
                SceneMgr.Instance.GoToScene("intro");
            }
        }
        else
        {
            // When critical state is enabled and the active character is dirty, sad or hungry, the
            // apartment is entered first so those needs can be handled.
            if (PetcareMgr.Instance.CanUseCriticalState())
            {
                // We enter the apartment because critical state messaging may be needed first (Needy Neighbors).
                // Most scenes will automatically check PetcareMgr.Instance.HandleNeedyBeatnik().
                if (PetcareMgr.Instance.GetActiveBeatnikDirty(true) || PetcareMgr.Instance.GetActiveBeatnikSad(true) || PetcareMgr.Instance.GetActiveBeatnikHungry(true))
                {
                    // Will go to grove if active beatnik not in City.
                    SceneMgr.Instance.GoToScene("apartment");
                    return;
                }
            }

            // A null or empty last scene, or the title itself, falls back to the city; any other
            // stored scene is resumed.
            string lastScene = SaveData.Instance.GetPrivateData().GetLocalData().GetLastScene();

			// Force this particular account-blanking error (PBS-9375)
			if (lastScene == null || lastScene == string.Empty || lastScene == "title") {
				SceneMgr.Instance.GoToScene("city");
				return;
			}

            SceneMgr.Instance.GoToScene(lastScene); // user left game in scene other than the city overworld
        }
    }
	
	/// <summary>
	/// Removes every subscription this object may still hold on the managers and the save UI, so no
	/// handler of a destroyed object is left attached.
	/// </summary>
	void OnDestroy()
	{
		DetachAuthenticationHandlers();

        if( cloudSaveUI)
        {
            cloudSaveUI.OnSaveSelected -= Instance_OnSaveSelected;
        }

        if( GameServicesMgr.Instance )
        {
            GameServicesMgr.Instance.OnLoggedIn -= Instance_OnLoggedIn;
            GameServicesMgr.Instance.OnLogInFailed -= Instance_OnLogInFailed;
        }
	}
	
	/// <summary>
	/// Registers each bundle's URL and version under a local name, then each song. For example, the
	/// "bodyparts" entry becomes "character" and "food" becomes "cooking". Any exception clears all
	/// bundle data so no partial set remains.
	/// </summary>
	private void SetAssetBundleURLs(JSONNode assets)
	{
		try {
			OTAAssetMgr.Instance.AddBundleData("furniture", (string)assets["furniture"]["s3_url"], assets["furniture"]["version"].AsInt);
			OTAAssetMgr.Instance.AddBundleData("accessories", (string)assets["accessories"]["s3_url"], assets["accessories"]["version"].AsInt);
			OTAAssetMgr.Instance.AddBundleData("character", (string)assets["bodyparts"]["s3_url"], assets["bodyparts"]["version"].AsInt);
            OTAAssetMgr.Instance.AddBundleData("cooking", (string)assets["food"]["s3_url"], assets["food"]["version"].AsInt);
			OTAAssetMgr.Instance.AddBundleData("audio", (string)assets["audio"]["s3_url"], assets["audio"]["version"].AsInt);
			OTAAssetMgr.Instance.AddBundleData("mine", (string)assets["mine"]["s3_url"], assets["mine"]["version"].AsInt);
			OTAAssetMgr.Instance.AddBundleData("scenes", (string)assets["scenes"]["s3_url"], assets["scenes"]["version"].AsInt);

			JSONArray songsArray = assets["songs"].AsArray;
			foreach (JSONNode song in songsArray) {
				OTAAssetMgr.Instance.AddSong((string)song["title"], (string)song["s3_url"]);
			}
		} catch (Exception exc) {
			Debug.LogException(exc);
			OTAAssetMgr.Instance.ClearBundleData();
		}
	}
	
	/// <summary>
	/// Collects only the group values from the data manager's map, dropping the keys.
	/// </summary>
	private List<string> GetABGroups()
	{
		List<string> abGroups = new List<string>();
		foreach (KeyValuePair<string, string> abGroup in DataMgr.Instance.GetAbGroups()) {
			abGroups.Add(abGroup.Value);
		}
		return abGroups;
	}

    private GameObject CreateSceneUI(GameObject prefab)
    {
        GameObject uiObj = Instantiate(prefab) as GameObject;
        // Unity appends "(Clone)" to instantiated names; removing it keeps the prefab's name.
        uiObj.name = uiObj.name.Replace("(Clone)", string.Empty);

        uiObj.transform.parent = uiRoot.transform;
        // Setting the parent this way keeps the world transform, so the prefab's local scale and
        // position are reapplied under the UI root.
        uiObj.transform.localScale = prefab.transform.localScale;
        uiObj.transform.localPosition = prefab.transform.localPosition;

        return uiObj;
    }

    /// <summary>
    /// Both login handlers remove both subscriptions, so each ShowAchievements request is answered
    /// at most once.
    /// </summary>
    private void Instance_OnLogInFailed (object sender, EventArgs e)
    {
        GameServicesMgr.Instance.OnLoggedIn -= Instance_OnLoggedIn;
        GameServicesMgr.Instance.OnLogInFailed -= Instance_OnLogInFailed;
    }

    private void Instance_OnLoggedIn (object sender, EventArgs e)
    {
        GameServicesMgr.Instance.OnLoggedIn -= Instance_OnLoggedIn;
        GameServicesMgr.Instance.OnLogInFailed -= Instance_OnLogInFailed;

        PlayGameServices.showAchievements();
    }

    public void ShowAchievements()
    {
        // If not yet logged in, the login handler opens the achievements screen once login
        // succeeds; a failed login only unsubscribes.
        GameServicesMgr.Instance.EnsureLoggedIn(true);

        if (GameServicesMgr.Instance.IsLoggedIn())
        {
            PlayGameServices.showAchievements();
        }
        else
        {
            GameServicesMgr.Instance.OnLoggedIn += Instance_OnLoggedIn;
            GameServicesMgr.Instance.OnLogInFailed += Instance_OnLogInFailed;
        }
    }

    bool wasPaused = false;
    /// <summary>
    /// Changes the download label only when the pause state changes, tracked through wasPaused,
    /// instead of setting the text every frame.
    /// </summary>
    void Update()
    {
        if (!downloadingUI) return;

        if (OTAAssetMgr.Instance.IsPaused())
        {
            if (!wasPaused)
            {
                downloadingUI.label.text = TextDataMgr.Instance.GetString("title_loading_paused");
            }
            wasPaused = true;
        }
        else
        {
            if (wasPaused)
            {
                downloadingUI.label.text = TextDataMgr.Instance.GetString("title_loading");
            }
            wasPaused = false;
        }
    }
}
