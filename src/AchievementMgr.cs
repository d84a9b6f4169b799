/*
 * Awards achievements through the game services manager and keeps any that are not yet confirmed
 * in local save data, so they can be sent again later. The singleton registers for login,
 * data-loaded, success and failure events in Start. When save data is loaded and the player is
 * logged in, each pending achievement is resubmitted after a one-second delay. A success event is
 * reported back to the local save data, and a failure is only logged. Lookups in the
 * "achievements" data array map achievement tags to their "gp_id" values and back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AchievementMgr : MonoBehaviour
{
    public static AchievementMgr Instance { get; private set; }

	// <MonoBehaviour>
	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		// A replacement instance may already have taken the slot, so it is only cleared when it
		// still points here.
		if (Instance == this)
		{
			Instance = null;
		}
		// Unity's bool conversion is false for destroyed objects, so each manager is checked
		// before its handlers are removed.
		if (GameServicesMgr.Instance)
		{
			GameServicesMgr.Instance.OnLoggedIn -= Instance_OnLoggedIn;
			GameServicesMgr.Instance.OnAchievementSucceeded -= Instance_OnAchievementSucceeded;
			GameServicesMgr.Instance.OnAchievementFailed -= Instance_OnAchievementFailed;
		}
		if (SaveData.Instance)
		{
			SaveData.Instance.OnDataLoaded -= Instance_OnDataLoaded;
		}
	}

	void Start()
	{
		// Register event handlers.
		GameServicesMgr.Instance.OnLoggedIn += Instance_OnLoggedIn;
		SaveData.Instance.OnDataLoaded += Instance_OnDataLoaded;
		GameServicesMgr.Instance.OnAchievementSucceeded += Instance_OnAchievementSucceeded;
		GameServicesMgr.Instance.OnAchievementFailed += Instance_OnAchievementFailed;

		// Login and loading may already be complete before Start runs, so the events would not
		// fire again; this call covers that case.
		TrySubmitPendingAchievements();
	}
	// </MonoBehaviour>

	void Instance_OnAchievementSucceeded(string name)
	{
		if (!SaveData.Instance.hasLoaded)
		{
			BeatniksDebugMgr.LogWarning("Success event received for achievement " + name + " with no data loaded");
			return;
		}

		SaveData.Instance.GetPrivateData().GetLocalData().AchievementSubmitted(name);
	}

	void Instance_OnAchievementFailed(string name)
	{
		BeatniksDebugMgr.LogError("Failed to award achievement " + name);
	}

	void Instance_OnLoggedIn(object sender, System.EventArgs e)
	{
		TrySubmitPendingAchievements();
	}

	void Instance_OnDataLoaded(object sender, System.EventArgs e)
	{
		TrySubmitPendingAchievements();
	}

	void TrySubmitPendingAchievements()
	{
		// This is called from Start, on login and on data load, so submission starts when the
		// later of the two conditions is met.
		if (SaveData.Instance.hasLoaded && GameServicesMgr.Instance.IsLoggedIn())
		{
			StartCoroutine(DelayedPendingAchievementSubmission());
		}
	}

	IEnumerator DelayedPendingAchievementSubmission()
	{
		yield return new WaitForSeconds(1.0f);

		List<string> pendingAchievements = SaveData.Instance.GetPrivateData().GetLocalData().GetPendingAchievements();

		// Copy it since it might be modified below.
		pendingAchievements = new List<string>(pendingAchievements);

		foreach(string cheevo in pendingAchievements)
		{
			// Passing true skips adding the achievement to the pending list again and skips the
			// toast.
			AwardAchievement(cheevo, true);
		}
	}

	public void AwardAchievement(string achievement, bool isPending = false)
	{
		BeatniksDebugMgr.Log("Awarding achievement: " + achievement);
		if (!SaveData.Instance.hasLoaded)
		{
			BeatniksDebugMgr.LogWarning("Attempted to award achievement with no save data loaded");
			return;
		}

        // Get the achievement array
        var cheevoArray = DataMgr.Instance.GetFileArray("achievements");

        // Find the one with the incoming name
        var cheevoContainer = cheevoArray.GetArrayWithTag(achievement);

        // Tags missing from the data array are rejected before anything is marked pending or sent.
        if(cheevoContainer == null)
        {
            BeatniksDebugMgr.LogWarning("Unknown achievement " + achievement);
            return;
        }

		if (!isPending)
		{
			// It's a new achievement. Mark it as pending before sending (save data takes time to write to disk).
			SaveData.Instance.GetPrivateData().GetLocalData().AddPendingAchievement(achievement);

            if(HUDMgr.Instance != null)
            {
                // Create the toast
                var toastText = TextDataMgr.Instance.GetString("toast_achievement_unlocked");
                // The title key falls back to the tag plus "_title", so "first_win" becomes
                // "first_win_title".
                var cheevoTitle = TextDataMgr.Instance.GetString(cheevoContainer.GetTaggedString("title", achievement + "_title"));
                // The "%0" placeholder in the unlock message is replaced by the localized title.
                toastText = toastText.Replace("%0", cheevoTitle);

                // Get the icon
                var iconName = cheevoContainer.GetTaggedString("icon", "highmighty");
                var icon = GetTexture(iconName);

                HUDMgr.Instance.CreateToast(toastText, ToastType.kAchievement, icon, false);
            }
		}

		// Ship it!
		GameServicesMgr.Instance.EarnAchievement(achievement);
	}

	public string AchievementToId(string achievement)
	{
		var cheevoArray = DataMgr.Instance.GetFileArray("achievements");
        var cheevoContainer = cheevoArray.GetArrayWithTag(achievement);
        string id = cheevoContainer.GetTaggedString("gp_id");

		return id;
	}

	public string IdToAchievement(string id)
	{
		var cheevoArray = DataMgr.Instance.GetFileArray("achievements");

        // This is a linear scan, and the first node whose "gp_id" matches wins.
        for(int i = 0; i < cheevoArray.GetNumNodes(); ++i)
        {
			DataArray cheevoContainer = cheevoArray.GetArray(i);

			string thisId = cheevoContainer.GetTaggedString("gp_id");
			if (thisId == id)
			{
				return cheevoContainer.GetString(0);
			}
		}

		BeatniksDebugMgr.LogWarning("No achievement with id " + id + " found");
		// An empty string means no node had this id.
		return string.Empty;
	}

	public static Texture2D GetTexture(string name)
	{
		// Until the asset manager is done this returns null, so the toast gets no icon.
		if (OTAAssetMgr.Instance.IsDone())
		{
			Texture2D tex = OTAAssetMgr.Instance.GetAsset<Texture2D>("accessories", name);
			if (tex == null)
			{
				BeatniksDebugMgr.Log("Unable to find texture " + name);
			}
			return tex;
		}

		return null;
	}
}
