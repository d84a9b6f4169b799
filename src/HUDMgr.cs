using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The persistent HUD and UI root: creates scene UIs and dialogs from prefabs, shows toasts, plays
/// the click sounds, spawns the currency and XP pickups, switches the HUD between its normal and
/// minigame layouts, and opens the screens reached from the HUD (store, music player, settings,
/// leaderboards, task list, photo sharing).
/// </summary>
public class HUDMgr : MonoBehaviour
{
	public static HUDMgr Instance { get; private set; }

	[Header("Roots")]
	public Camera uiCamera;
	// Scene UIs go under uiRoot, dialogs under dialogRoot (above the HUD).
	public GameObject uiRoot;
	public GameObject dialogRoot;
	public DialogUIParent toastRoot;
	public GameObject uiTutorialArrowRoot;
	public GameObject worldTutorialArrowRoot;
	public GameObject conversationBubble;

	[Header("Dialog prefabs")]
	public GameObject positiveDialogPrefab;
	public GameObject positiveChoicePrefab;
	public GameObject negativeDialogPrefab;
	public GameObject negativeChoicePrefab;
	public GameObject rateUsPrefab;
	public GameObject visitStorePrefab;
	public GameObject toastPrefab;

	[Header("Screens")]
	public IAPStoreUI storeUI;
	public ShareScreenshotUI socialShareUI;
	public NewMusicPlayerUI musicPlayerUI;
	public GameObject settingsUI;
	public GameObject leaderboardsUI;
	public UILabel leaderboardRankLabel;
	public GameObject taskList;
	public ChartboostInputBlocker adInputBlocker;

	[Header("HUD")]
	public CurrencySpawner bnSpawner;
	public GameObject xpTarget;
	public GameObject currencyTarget;
	public GameObject currencyParent;
	public Unlockable xpMeter;
	public Unlockable happinessMeter;
	public Unlockable fullnessMeter;
	public Unlockable cleanlinessMeter;
	public Unlockable minigameHUD;
	public UIPanel xpAndCurrencyPanel;
	public UIPanel petcarePanel;
	public GameObject newTaskIndicator;
	public GameObject newNewsfeedIndicator;

	[Header("Sounds")]
	public AudioClip clickOnSound;
	public AudioClip clickOffSound;

	/// <summary>
	/// What the leaderboards screen was last opened for; the event is null for the live board.
	/// </summary>
	public string leaderboardTitleToken { get; private set; }
	public string leaderboardMinigameTag { get; private set; }
	public TimedEvent leaderboardEvent { get; private set; }

	private class SceneUI
	{
		public GameObject ui;
		public Scene owner;
		public bool hiddenByHUD;
	}

	private readonly List<SceneUI> sceneUIs = new List<SceneUI>();
	private readonly Dictionary<ToastType, GameObject> singletonToasts = new Dictionary<ToastType, GameObject>();
	private int xpAndCurrencyDepth;
	private int petcareDepth;

	void Awake()
	{
		Instance = this;
		// The blocker starts switched off, so it cannot register itself.
		if (adInputBlocker)
			adInputBlocker.SetInstance();
	}

	void Start()
	{
		xpAndCurrencyDepth = xpAndCurrencyPanel.depth;
		petcareDepth = petcarePanel.depth;
		SceneMgr.Instance.OnSceneSwitched += SceneMgr_OnSceneSwitched;
	}

	void OnDestroy()
	{
		if (SceneMgr.Instance)
			SceneMgr.Instance.OnSceneSwitched -= SceneMgr_OnSceneSwitched;
		if (Instance == this)
			Instance = null;
	}

	#region Scene UI and dialogs

	/// <summary>
	/// Creates a UI that belongs to the current scene: it is hidden while another scene is active
	/// and destroyed once its scene is unloaded.
	/// </summary>
	public GameObject CreateSceneUI(GameObject prefab)
	{
		return AddSceneUI(CreateUI(prefab, uiRoot));
	}

	/// <summary>
	/// A dialog that belongs to the current scene, like CreateSceneUI, above the HUD.
	/// </summary>
	public GameObject CreateSceneDialog(GameObject prefab)
	{
		return AddSceneUI(CreateUI(prefab, dialogRoot));
	}

	/// <summary>
	/// A dialog that stays across scene switches until it closes itself. While open it holds the
	/// focus (its Focusable unregisters itself when destroyed), so the back key closes it alone.
	/// </summary>
	public GameObject CreateGenericDialog(GameObject prefab)
	{
		GameObject dialog = CreateUI(prefab, dialogRoot);
		Focusable focusable = dialog.GetComponent<Focusable>();
		if (focusable)
			FocusMgr.Instance.RegisterFocusable(focusable);
		return dialog;
	}

	/// <summary>
	/// Choice dialogs carry their own buttons; the others only a close button until configured.
	/// </summary>
	public GameObject GetPositiveDialogPrefab(bool choice)
	{
		return choice ? positiveChoicePrefab : positiveDialogPrefab;
	}

	public GameObject GetNegativeDialogPrefab(bool choice = false)
	{
		return choice ? negativeChoicePrefab : negativeDialogPrefab;
	}

	public GameObject GetRateUsPrefab()
	{
		return rateUsPrefab;
	}

	public GameObject GetVisitStorePrefab()
	{
		return visitStorePrefab;
	}

	/// <summary>
	/// Keeps the prefab's own scale and position under the new parent.
	/// </summary>
	private GameObject CreateUI(GameObject prefab, GameObject root)
	{
		GameObject ui = Instantiate(prefab) as GameObject;
		ui.name = prefab.name;
		ui.transform.parent = root.transform;
		ui.transform.localScale = prefab.transform.localScale;
		ui.transform.localPosition = prefab.transform.localPosition;
		return ui;
	}

	/// <summary>
	/// During a switch the scene being activated is not the current one yet, so a UI created then
	/// is claimed by the scene the switch ends on.
	/// </summary>
	private GameObject AddSceneUI(GameObject ui)
	{
		SceneUI entry = new SceneUI();
		entry.ui = ui;
		Scene current = SceneMgr.Instance ? SceneMgr.Instance.GetCurrentScene() : null;
		if (current && current.sceneType == SceneMgr.Instance.currentSceneType)
			entry.owner = current;
		sceneUIs.Add(entry);
		return ui;
	}

	private void UpdateSceneUIs(Scene current)
	{
		for (int i = sceneUIs.Count - 1; i >= 0; i--)
		{
			SceneUI entry = sceneUIs[i];
			if (ReferenceEquals(entry.owner, null))
				entry.owner = current;

			if (!entry.ui)
			{
				sceneUIs.RemoveAt(i);
			}
			else if (!entry.owner)
			{
				Destroy(entry.ui);
				sceneUIs.RemoveAt(i);
			}
			else if (entry.owner != current)
			{
				if (entry.ui.activeSelf)
				{
					entry.ui.SetActive(false);
					entry.hiddenByHUD = true;
				}
			}
			else if (entry.hiddenByHUD)
			{
				entry.ui.SetActive(true);
				entry.hiddenByHUD = false;
			}
		}
	}

	private void SceneMgr_OnSceneSwitched(object sender, EventArgs e)
	{
		Scene current = SceneMgr.Instance.GetCurrentScene();
		UpdateSceneUIs(current);
		SetMinigameLayout(current && current.IsMinigameScene());
	}

	#endregion

	#region Toasts

	public void CreateToast(string text, ToastType type = ToastType.kOther, Texture2D icon = null, bool singleton = false)
	{
		CreateToast(new ToastData(type, text, icon, singleton));
	}

	/// <summary>
	/// Toasts wait their turn in toastRoot and stay hidden while a dialog blocks it. A singleton
	/// toast is dropped while an earlier singleton toast of its type is still up.
	/// </summary>
	public void CreateToast(ToastData data)
	{
		if (!toastRoot)
			return;

		GameObject existing;
		if (data.singleton && singletonToasts.TryGetValue(data.type, out existing) && existing)
			return;

		GameObject toast = CreateUI(toastPrefab, toastRoot.gameObject);
		toast.GetComponent<ToastUI>().SetToast(data);
		if (data.singleton)
			singletonToasts[data.type] = toast;
		toast.GetOrAddComponent<DialogUI>().SetDialogUIParent(toastRoot);
	}

	#endregion

	#region Click sounds

	public void PlayClickOn()
	{
		if (clickOnSound)
			AudioSource.PlayClipAtPoint(clickOnSound, transform.position);
	}

	public void PlayClickOff()
	{
		if (clickOffSound)
			AudioSource.PlayClipAtPoint(clickOffSound, transform.position);
	}

	#endregion

	#region Currency and XP

	// The pickups credit InventoryMgr or XPMgr when they reach the HUD (CurrencyFlyUp, XPFlyUp).
	// inHUD false means the position is in the world and is mapped into the HUD.

	public void GiveBeatnickels(int amount)
	{
		bnSpawner.SpawnBeatnickels(amount);
	}

	public void GiveBeatnickels(int amount, Vector3 from, bool inHUD = true, bool multiply = true)
	{
		bnSpawner.SpawnBeatnickels(amount, from, inHUD, multiply);
	}

	/// <summary>
	/// Visual only: the coins fall away and credit nothing.
	/// </summary>
	public void GiveFakeBeatnickels(int amount, Vector3 from, bool inHUD = true)
	{
		bnSpawner.SpawnFakeBeatnickels(amount, from, inHUD);
	}

	public void GiveBeatbucks(int amount)
	{
		bnSpawner.SpawnBeatbucks(amount);
	}

	public void GiveBeatbucks(int amount, Vector3 from, bool inHUD = true)
	{
		bnSpawner.SpawnBeatbucks(amount, from, inHUD);
	}

	/// <summary>
	/// multiply follows XPMgr's useMultiplier: multiplied XP is withheld during the XP tutorial,
	/// tutorial XP (false) is not.
	/// </summary>
	public void GiveXP(int amount, Vector3 from, bool inHUD = true, bool multiply = true)
	{
		if (multiply && XPMgr.Instance.IsInTutorial())
			return;
		bnSpawner.SpawnXP(amount, from, inHUD, multiply);
	}

	#endregion

	#region Minigame HUD

	/// <summary>
	/// In a minigame the meters and the currency bar give way to the minigame HUD; the results
	/// screen brings them back (IntroCurrencyAndXP, OutroMinigameHUD) and a replay hides them again.
	/// </summary>
	private void SetMinigameLayout(bool inMinigame)
	{
		xpMeter.SetForceUnavailable(inMinigame);
		happinessMeter.SetForceUnavailable(inMinigame);
		fullnessMeter.SetForceUnavailable(inMinigame);
		cleanlinessMeter.SetForceUnavailable(inMinigame);
		currencyParent.SetActive(!inMinigame);
		minigameHUD.gameObject.SetActive(inMinigame && minigameHUD.IsUnlocked());
		ResetXpAndCurrencyDepth();
		ResetPetcareDepth();
	}

	public void SetXpAndCurrencyDepth(int depth)
	{
		xpAndCurrencyPanel.depth = depth;
	}

	public void ResetXpAndCurrencyDepth()
	{
		xpAndCurrencyPanel.depth = xpAndCurrencyDepth;
	}

	public void SetPetcareDepth(int depth)
	{
		petcarePanel.depth = depth;
	}

	public void ResetPetcareDepth()
	{
		petcarePanel.depth = petcareDepth;
	}

	/// <summary>
	/// Puts the minigame HUD away (MinigameUI.OnAnimFinish ends its outro) and, with showPetcare,
	/// brings back the pet-care meters for the results.
	/// </summary>
	public void OutroMinigameHUD(bool showPetcare)
	{
		MinigameUI minigameUI = minigameHUD.GetComponent<MinigameUI>();
		minigameUI.SetIntroNext(showPetcare);
		minigameUI.OnAnimFinish();
		if (showPetcare)
		{
			happinessMeter.SetForceUnavailable(false);
			fullnessMeter.SetForceUnavailable(false);
			cleanlinessMeter.SetForceUnavailable(false);
		}
	}

	/// <summary>
	/// Shows the currency bar and the XP meter with their intro animations.
	/// </summary>
	public void IntroCurrencyAndXP()
	{
		CurrencyBarUI currencyBar = currencyParent.GetComponent<CurrencyBarUI>();
		if (currencyBar)
			currencyBar.SetPlayIntro(true);
		currencyParent.SetActive(true);

		XPMeterUI xpMeterUI = xpMeter.GetComponent<XPMeterUI>();
		if (xpMeterUI)
			xpMeterUI.SetPlayIntro(true);
		xpMeter.SetForceUnavailable(false);
	}

	#endregion

	#region Screens

	/// <summary>
	/// Back: the previous scene in the back hierarchy (SceneMgr's "last_scene").
	/// </summary>
	public void GoBack()
	{
		SceneMgr.Instance.GoToScene("last_scene");
	}

	/// <summary>
	/// The player closes the music player itself, which lifts the toast blocker again.
	/// </summary>
	public void OpenMusicPlayer()
	{
		PlayClickOn();
		toastRoot.AddBlocker(musicPlayerUI.gameObject);
		musicPlayerUI.OpenMusicPlayer();
	}

	public void OpenLeaderboards(string titleToken, string minigameTag)
	{
		OpenLeaderboardsWithEvent(titleToken, minigameTag, null);
	}

	/// <summary>
	/// Opens a minigame's board on Google Play Games, or, when ev is given, the leaderboards screen
	/// on the timed event's board with the player's rank from the game server.
	/// </summary>
	public void OpenLeaderboardsWithEvent(string titleToken, string minigameTag, TimedEvent ev)
	{
		leaderboardTitleToken = titleToken;
		leaderboardMinigameTag = minigameTag;
		leaderboardEvent = ev;
		PlayClickOn();
		if (ev == null)
		{
			GameServicesMgr.Instance.OpenLeaderboard(Minigame.GetHighScoreProfileIntName(minigameTag));
			return;
		}
		leaderboardsUI.SetActive(true);
		FocusMgr.Instance.RegisterFocusable(leaderboardsUI.GetComponent<Focusable>());
		leaderboardRankLabel.text = string.Empty;
		LeaderboardMgr.Instance.GetEventRank(ev.GetEventId(), rank => leaderboardRankLabel.text = rank > 0 ? rank.ToString() : "-", () => { });
	}

	public void CloseLeaderboards()
	{
		PlayClickOff();
		leaderboardsUI.SetActive(false);
		FocusMgr.Instance.UnregisterFocusable(leaderboardsUI.GetComponent<Focusable>());
	}

	public void OpenSettings()
	{
		PlayClickOn();
		settingsUI.SetActive(true);
		FocusMgr.Instance.RegisterFocusable(settingsUI.GetComponent<Focusable>());
	}

	public void CloseSettings()
	{
		settingsUI.SetActive(false);
		FocusMgr.Instance.UnregisterFocusable(settingsUI.GetComponent<Focusable>());
	}

	/// <summary>
	/// The "+" beside the currency: the store at its first tab.
	/// </summary>
	public void OnAddCurrencyPressed()
	{
		PlayClickOn();
		storeUI.OpenIAPStoreAtTabIndex(0);
	}

	/// <summary>
	/// Grabs the screen at the end of this frame, then flashes white and opens the share screen
	/// with the picture.
	/// </summary>
	public void TakeAPhoto()
	{
		StartCoroutine(TakeAPhotoCoroutine());
	}

	private IEnumerator TakeAPhotoCoroutine()
	{
		yield return new WaitForEndOfFrame();
		Texture2D photo = new Texture2D(Screen.width, Screen.height);
		photo.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		photo.Apply();

		// The flash also switches the share screen on, so it has started before it is filled.
		socialShareUI.FadeToWhite();
		while (!socialShareUI.IsDoneFading())
			yield return null;

		socialShareUI.ShareScreenshot(photo);
		socialShareUI.FadeFromWhite();
	}

	#endregion

	#region Tasks and newsfeed

	public void OpenTaskList()
	{
		PlayClickOn();
		taskList.SetActive(true);
		newTaskIndicator.SetActive(false);
	}

	public void CloseTaskList()
	{
		taskList.SetActive(false);
	}

	public void EnableNewTaskIndicator()
	{
		newTaskIndicator.SetActive(true);
	}

	public void EnableNewNewsfeedIndicator()
	{
		newNewsfeedIndicator.SetActive(true);
	}

	public void DisableNewNewsfeedIndicator()
	{
		newNewsfeedIndicator.SetActive(false);
	}

	#endregion
}
