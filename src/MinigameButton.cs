/*
 * Drives a minigame entry button. It shows a countdown badge while a currency or XP buff for that
 * minigame is running, and an event marker during an unlocked leaderboard rush for it. When
 * pressed, it either loads the minigame scene or explains why the game is locked. Buff times come
 * from saved local data and are refreshed whenever TimeMgr starts a matching countdown timer.
 */
using UnityEngine;
using System.Collections;

public class MinigameButton : MonoBehaviour
{

    public Animator buffIndicator;
    public UILabel buffTimeLabel;
    public GameObject eventBlinger;

    public string minigame;
    public string minigameSceneName;
    string minigameCurrencyBuffName;
    string minigameXPBuffName;
    /// <summary>
    /// Time.time at which the longer of the two buffs ends.
    /// </summary>
    float finishTime;
    public string leaderboardName;

    void Start()
    {
        minigameCurrencyBuffName = Minigame.GetCurrencyBuffName(minigame);
        minigameXPBuffName = Minigame.GetXPBuffName(minigame);

        UpdateFinishTime();

        if (finishTime > Time.time)
        {
            buffIndicator.Play("buff_intro");
            StartCoroutine(UpdateBuff());
        }

        TimeMgr.Instance.OnCountdownTimerStarted += Instance_OnCountdownTimerStarted;

        UpdateEvent();
        TimedEventMgr.Instance.OnEventsUpdated += Instance_OnEventsUpdated;
    }

    void Instance_OnEventsUpdated (object sender, System.EventArgs e)
    {
        UpdateEvent();
    }

    void UpdateEvent()
    {
        TimedEvent timedEvent = TimedEventMgr.Instance.GetActiveEventForMinigame(minigame);
        // The marker needs all three conditions: an active event for this minigame, of leaderboard
        // rush type, with timed events unlocked.
        eventBlinger.SetActive(timedEvent != null && timedEvent.GetEventType() == TimedEventType.kLeaderboardRush && TimedEventMgr.Instance.IsUnlocked());
    }

    void UpdateFinishTime()
    {
        // Treats each saved buff time as seconds from now and takes the larger, so the badge lasts
        // until both buffs are over.
        finishTime = Time.time + Mathf.Max(SaveData.Instance.GetPrivateData().GetLocalData().GetBuffTime(minigameCurrencyBuffName), SaveData.Instance.GetPrivateData().GetLocalData().GetBuffTime(minigameXPBuffName));
    }

    void OnDestroy()
    {
        if (TimeMgr.Instance)
        {
            TimeMgr.Instance.OnCountdownTimerStarted -= Instance_OnCountdownTimerStarted;
        }

        if (TimedEventMgr.Instance)
        {
            TimedEventMgr.Instance.OnEventsUpdated -= Instance_OnEventsUpdated;
        }
    }

    void Instance_OnCountdownTimerStarted (object sender, string timer)
    {
        if (timer == minigameCurrencyBuffName || timer == minigameXPBuffName)
        {
            buffIndicator.Play("buff_intro");
            UpdateFinishTime();
            StartCoroutine(UpdateBuff());
        }
    }

    IEnumerator UpdateBuff()
    {
        // Updates the label once a second. With integer division, 45 remaining shows 45s, 150
        // shows 2m and 7300 shows 2h; once time runs out, the badge returns to idle.
        float timeRemaining = finishTime - Time.time;

        while (timeRemaining > 0)
        {
            BeatniksDebugMgr.Log(timeRemaining);
            if (timeRemaining < 60)
            {
                buffTimeLabel.text = (int)timeRemaining + "s";
            }
            else if (timeRemaining / 60 < 60)
            {
                buffTimeLabel.text = (int)timeRemaining / 60 + "m";
            }
            else
            {
                buffTimeLabel.text = (int)timeRemaining / 3600 + "h";
            }

            yield return new WaitForSeconds(1.0f);
            timeRemaining = finishTime - Time.time;
        }

        buffIndicator.Play("buff_idle");
    }

    public void GoToMinigame()
    {
        // A locked button opens an explanation instead of changing scene.
        if (!GetComponent<Unlockable>().IsUnlocked())
        {
            MinigameLocked();
            return;
        }

        SceneMgr.Instance.GoToScene(minigameSceneName);
    }

    /// <summary>
    /// Reasons are checked in order: the petcare lockout first, then the birds_arcade unlock, and
    /// only then the level requirement.
    /// </summary>
    public void MinigameLocked()
    {
        // locked by petcare
        if (!PetcareMgr.Instance.CanPlayMinigames())
        {
            GenericDialogUI dlg = HUDMgr.Instance.CreateGenericDialog(HUDMgr.Instance.GetNegativeDialogPrefab(false)).GetComponent<GenericDialogUI>();
            dlg.SetTitleToken("petcare_lockout_minigame_title");
            dlg.SetDescriptionToken("petcare_lockout_minigame_desc");
            return;
        }

        // locked by event
        if (!UnlockMgr.Instance.GetData("birds_arcade").GetUnlocked())
        {
            GenericDialogUI dlg = HUDMgr.Instance.CreateGenericDialog(HUDMgr.Instance.GetNegativeDialogPrefab(false)).GetComponent<GenericDialogUI>();
            dlg.SetTitleToken("minigame_unavailable_title");
            dlg.SetDescriptionToken("minigame_unavailable_desc");
            return;
        }

        // locked by xp
        GenericDialogUI dlg2 = HUDMgr.Instance.CreateGenericDialog(HUDMgr.Instance.GetNegativeDialogPrefab()).GetComponent<GenericDialogUI>();
        dlg2.SetTitleToken("minigame_level_locked_title");
        string desc = TextDataMgr.Instance.GetString("minigame_level_locked_desc");
        // Replaces %0 in the localized text with the unlock level stored under this button's
        // Unlockable name, which must be a key in minigameUnlockLevels.
        desc = desc.Replace("%0", XPMgr.Instance.minigameUnlockLevels[GetComponent<Unlockable>().unlockName].ToString());
        dlg2.SetDescriptionString(desc);
        // Only the center button is shown; it opens the store at the tab index stored as
        // minigame_unlock_tab in the global data file.
        dlg2.ConfigureCenterButton(true, TextDataMgr.Instance.GetString("minigame_level_locked_skip"), delegate {
            HUDMgr.Instance.storeUI.OpenIAPStoreAtTabIndex(DataMgr.Instance.GetFileArray("global").GetTaggedInt("minigame_unlock_tab")); });
        dlg2.ConfigureLeftButton(false, string.Empty, null);
        dlg2.ConfigureRightButton(false, string.Empty, null);
    }

    public void OpenLeaderboard()
    {
        HUDMgr.Instance.OpenLeaderboards(Minigame.GetTitleToken(minigame), minigame);
    }
}
