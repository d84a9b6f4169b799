/*
 * Owns the queue of popups and the popup definitions. LoadConfig indexes the "popups" data file by
 * each entry's first string, and does so again whenever DataMgr reports an update. CreatePopup
 * looks up a definition, picks a prefab by its type, spawns it under uiRoot and adds it to
 * popupQueue. Only the front of the queue stays active; DismissPopup removes a popup and wakes the
 * next, or hides uiRoot when the queue is empty. The "popup_onscreen" local save value follows
 * whether the queue holds anything.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupMgr : MonoBehaviour {

	/// <summary>
	/// Stays null until data has finalized, and CreatePopup then falls back to a default entry.
	/// </summary>
	private Dictionary<string, DataArray> popupDict;
	public GameObject textPrefab;
	public GameObject optionsPrefab;
	public GameObject textEntryPrefab;
	
	public GameObject centeredTextPrefab;
	public GameObject leftTextPrefab;
	public GameObject rightTextPrefab;
	public GameObject centerLeftTextPrefab;

	public static PopupMgr Instance { get; private set; }

	
	public GameObject uiRoot;
	public UIPanel panel;

	public GameObject[] profScienceImages;
	public AudioClip[] profScienceAudio;

	/// <summary>
	/// Index 0 is the popup on screen; later entries wait, deactivated.
	/// </summary>
	public List<GameObject> popupQueue = new List<GameObject>();

	public GameObject dialogRoot;
	private GenericDialogUI needMoneyDialog;

	void Awake()
	{
		// Other components find the manager through Instance, so it is set in Awake, before any
		// Start can call CreatePopup.
		Instance = this;
	}

	// Use this for initialization
	void Start () {
		// This will not yet have been set if we are coming in at the beginning of a session
		// (since popups are triggered from code that checks what scene code is in)
		if (DataMgr.Instance.hasFinalized)
		{
			// This will call load config.
			LoadConfig();
		}

		// This will be set the next time data is updated
		DataMgr.Instance.OnDataUpdated += new DefaultHandler(Instance_OnDataUpdated);

		uiRoot.SetActive(false);
		CloseDialogs();
	}

	void OnDestroy()
	{
		if (DataMgr.Instance)
		{
			DataMgr.Instance.OnDataUpdated -= new DefaultHandler(Instance_OnDataUpdated);
		}
	}

	void Instance_OnDataUpdated (object sender, System.EventArgs e)
	{
		// Reloaded data clears the on-screen flag even if popups are still in the queue.
		SaveData.Instance.GetPrivateData().GetLocalData().SetValue("popup_onscreen", false);
		LoadConfig();
	}

	private void LoadConfig()
	{
		popupDict = new Dictionary<string, DataArray>();
		DataArray arr = DataMgr.Instance.GetFileArray("popups");
		for (int i=0; i<arr.GetNumNodes(); i++)
		{
			DataArray d = arr.GetArray(i);
			// Entries with the same first string overwrite each other, so the last one in the file
			// wins.
			popupDict[d.GetString(0)] = d;
		}
	}

	public void SetBlocking(bool b)
	{
		if (b)
		{
			FocusMgr.Instance.RegisterFocusable(uiRoot.GetComponent<Focusable>());
			// uiRoot's collider and focus registration act together as the input blocker behind
			// popups.
			uiRoot.collider.enabled = true;
		}
		else
		{
			FocusMgr.Instance.UnregisterFocusable(uiRoot.GetComponent<Focusable>());
			uiRoot.collider.enabled = false;
		}
	}

	public Popup CreatePopup(string name)
	{
		DataArray arr;
		if (popupDict == null || !popupDict.TryGetValue(name, out arr))
		{
			BeatniksDebugMgr.LogError("No popup named " + name);
			// An unknown name still shows a generic text popup, built from the name, so the
			// failure is visible in game.
			arr = new DataArray("(" + name + " (description " + name + "_popup_desc) (image dr_science_papers01) (type kText))");
		}

		bool active = arr.GetTaggedBool("active", true);
		if (!active)
		{
			BeatniksDebugMgr.Log("Skipping inactive popup " + name);
			// An entry tagged (active 0) is skipped and the caller gets null, so callers must
			// check the result.
			return null;
		}

		GameObject prefab = null;
		PopupType type = (PopupType)arr.GetTaggedInt("type");
		if (type == PopupType.kText)
		{
			prefab = textPrefab;
		}
		else if (type == PopupType.kOptions)
		{
			prefab = optionsPrefab;
		}
		else if (type == PopupType.kTextEntry)
		{
			prefab = textEntryPrefab;
		}
		else if (type == PopupType.kCenteredText)
		{
			prefab = centeredTextPrefab;
		}
		else if (type == PopupType.kLeftText)
		{
			prefab = leftTextPrefab;
		}
		else if (type == PopupType.kRightText)
		{
			prefab = rightTextPrefab;
		}
		else if (type == PopupType.kCenterLeftText)
		{
			prefab = centerLeftTextPrefab;
		}
		if (prefab == null)
		{
			BeatniksDebugMgr.LogWarning("Unknown popup type " + type.ToString() + " on popup " + name);
		}

		GameObject guiPopup = Instantiate(prefab) as GameObject;
		Popup popup = guiPopup.GetComponent<Popup>();
		popup.transform.parent = uiRoot.transform;
		popup.transform.localPosition = prefab.transform.localPosition;
		popup.transform.localScale = prefab.transform.localScale;
		popup.InitializeFromDta(arr);

		uiRoot.SetActive(true);

		// If another popup is already showing, the new one waits, inactive and disabled, until
		// DismissPopup reaches it.
		if (popupQueue.Count != 0)
		{
			popup.gameObject.SetActive(false);
			popup.enabled = false;
		}
		popupQueue.Add(popup.gameObject);

		if (SaveData.Instance) {
			SaveData.Instance.GetPrivateData().GetLocalData().SetValue("popup_onscreen", true);
		}

		return popup;
	}

	public void CancelPopup(string name)
	{
		foreach (GameObject prefab in popupQueue)
		{
			if (prefab.GetComponent<Popup>().GetName() == name)
			{
				prefab.GetComponent<Popup>().Dismiss();
				// Returns at once because Dismiss removes the entry from popupQueue through
				// DismissPopup, and going on would enumerate a changed list.
				return;
			}
		}
	}

	public void DismissPopup(Popup p)
	{
		popupQueue.Remove(p.gameObject);

		if (popupQueue.Count == 0)
		{
			uiRoot.SetActive(false);
			FocusMgr.Instance.UnregisterFocusable(uiRoot.GetComponent<Focusable>());

			if (SaveData.Instance) 
			{
				SaveData.Instance.GetPrivateData().GetLocalData().SetValue("popup_onscreen", false);
			}
		}
		else
		{
			// The next queued popup becomes active here, which runs its OnEnable with its image,
			// pauser and sound.
			popupQueue[0].SetActive(true);
			popupQueue[0].GetComponent<Popup>().enabled = true;
		}
	}
	
	public bool HasActivePopup()
	{
		return popupQueue.Count > 0;
	}

	public void CreateNeedMoneyDialog()
	{
		GameObject dialog = HUDMgr.Instance.CreateGenericDialog(HUDMgr.Instance.GetPositiveDialogPrefab(true));
		needMoneyDialog = dialog.GetComponent<GenericDialogUI>();
		needMoneyDialog.SetTitleToken("need_money_title");
		needMoneyDialog.SetDescriptionToken("need_money_body");
		// The center button closes the dialog before opening the currency screen; the side buttons
		// are hidden.
		needMoneyDialog.ConfigureCenterButton(true, TextDataMgr.Instance.GetString("need_money_button"), delegate{
			CloseDialogs();
			HUDMgr.Instance.OnAddCurrencyPressed();
		});
		needMoneyDialog.ConfigureLeftButton(false, null, null);
		needMoneyDialog.ConfigureRightButton(false, null, null);
		needMoneyDialog.SetCloseCallback(delegate {
			CloseDialogs();
		});
	}

	public void CloseDialogs()
	{
		dialogRoot.SetActive(false);

		if (needMoneyDialog)
		{
			Destroy(needMoneyDialog.gameObject);
			needMoneyDialog = null;
		}
	}

	public void PushPanelBack()
	{
		panel.depth = 19;
	}

	public void RestorePanelOrder()
	{
		panel.depth = 60;
	}

	/// <summary>
	/// Destroys every queued popup without Dismiss, so no OnDismissed events or dismiss analytics
	/// fire.
	/// </summary>
	public void DestroyPopupQueue()
	{
		foreach (GameObject popup in popupQueue)
		{
			Destroy(popup);
		}

		popupQueue.Clear();

		uiRoot.SetActive(false);
		FocusMgr.Instance.UnregisterFocusable(uiRoot.GetComponent<Focusable>());

		if (SaveData.Instance) 
		{
			SaveData.Instance.GetPrivateData().GetLocalData().SetValue("popup_onscreen", false);
		}

	}

	/// <summary>
	/// Linear search by asset name; returns the first match or null, and Popup logs a warning on
	/// null.
	/// </summary>
	public GameObject GetPopupImage(string name)
	{
		for (int i=0; i<profScienceImages.Length; i++)
		{
			if (profScienceImages[i].name == name)
			{
				return profScienceImages[i];
			}
		}

		return null;
	}

	public AudioClip GetPopupAudio(string name)
	{
		for (int i=0; i<profScienceAudio.Length; i++)
		{
			if (profScienceAudio[i].name == name)
			{
				return profScienceAudio[i];
			}
		}
		
		return null;
	}
}
