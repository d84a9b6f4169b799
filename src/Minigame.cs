/*
 * Runs one minigame scene's session, from accruing rewards through the results screen to leaving
 * the scene. Start reads per-second rates from config and saved overrides, Update accrues them
 * while the player keeps touching, and game logic adds currency, XP, stats and scores through the
 * public helpers. A session runs between StartSession and EndSession, or starts by itself in auto
 * mode. Ending the session or confirming a quit opens the results screen. ResultsScreenDone then
 * either leaves the scene or starts the next round. The earned totals are static, so every
 * instance shares them, and only the apartment switch, ShowResults and ResultsScreenDone clear
 * them.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class Minigame : MonoBehaviour
{
    /// <summary>
    /// Tag of this minigame's entry in the "minigames" config file, and the prefix of every saved
    /// key it reads or writes, such as dtaTag + "_high_score".
    /// </summary>
    public string dtaTag;

    /// <summary>
    /// Conversation token the current Beatnik says from OnDisable; an empty value means nothing is
    /// said.
    /// </summary>
    public string justPlayedConversationID = string.Empty;

    /// <summary>
    /// Gates the session logic: Update, scene-switch interception, accrual in SpawnCurrency,
    /// auto-start and the resume popup all run only when this is true.
    /// </summary>
    public bool isActuallyAMinigame = false;

    public bool shouldPauseEvenIfNotActuallyAMinigame = false;

    public event DefaultHandler OnMusicStateChanged;
    public event DefaultHandler OnResultStateChanged;
    /// <summary>
    /// Static counterpart of OnResultStateChanged, raised by every instance, so listeners need no
    /// reference to a particular Minigame.
    /// </summary>
    public static event DefaultHandler OnResultStateChangedStatic;
    public event DefaultHandler OnQuitConfirmStateChanged;
    public event DefaultHandler OnMinigamePaused;
    public event DefaultHandler OnMinigameUnpaused;

    public GameObject resultsScreenPrefab;
    private MinigameResultsUI resultsScreen;

    /// <summary>
    /// Scene loaded when the player exits from results; a blocked scene switch sets it to the
    /// requested scene, and declining the quit or continuing from results sets it back to "arcade".
    /// </summary>
    private string exitScene = "arcade";


    private string targetScene;
    /// <summary>
    /// Static, so all instances share these totals and they persist between instances; they hold
    /// what the current results period has earned.
    /// </summary>
    private static float currencyEarned = 0;
    private static float xpEarned = 0;
    private static float fullnessEarned = 0;
    private static float happinessEarned = 0;
    private static float cleanlinessEarned = 0;

    /// <summary>
    /// Per-second accrual rates computed once in Start; they stay 0 when DataMgr is missing, so
    /// nothing accrues.
    /// </summary>
    private float cleanlinessPerSecond;
    private float happinessPerSecond;
    private float fullnessPerSecond;
    private float xpPerSecond;
    /// <summary>
    /// Bonus XP granted per unit of currencyEarned when results are shown.
    /// </summary>
    private float xpPerCurrency;

    private float sessionStartTime;
    private int numberPlays = 0;

    public string leaderboardId;


    /// <summary>
    /// Toasts held back until ShowResults, which creates them all and clears the list.
    /// </summary>
    private List<ToastData> toastQueue = new List<ToastData>();


    public enum ResultsMode
    {
        /// <summary>
        /// Start begins a session automatically, and each results screen closed without exiting
        /// begins the next one.
        /// </summary>
        kAutoSession,

        // this scene will respond to calls to StartSession/EndSession
        kManualSession,
    };

    /// <summary>
    /// Chooses whether sessions start themselves or wait for StartSession/EndSession calls.
    /// </summary>
    public ResultsMode resultsMode = ResultsMode.kAutoSession;

    private bool exitingFromResults = false;
    private bool inSession = false;

    private bool pauseUpdating;


    /// <summary>
    /// Seconds without a touch or a left mouse press before passive accrual stops.
    /// </summary>
    public float timeoutTime = 60f;
    private bool resultScreenActive = false;
    private bool quitConfirmScreenActive = false;
    private bool playerQuitGame = false;

    private float timeoutCounter;


    private int currentScore;
    /// <summary>
    /// Highest score reported since the last results screen; ShowResults passes it on and resets it
    /// to 0.
    /// </summary>
    private int resultsScore;
    private bool updatedScore = false;
    /// <summary>
    /// Set when a score beats a previously saved non-zero high score, cleared when the score drops;
    /// EndSession uses it for the high-score toast.
    /// </summary>
    private bool highScoreThisStreak = false;

    public bool useHighFramerate;

    bool InTutorial()
    {
        // Saved flag that defaults to true, so a profile without the key counts as still in the
        // tutorial.
        return SaveData.Instance.GetPrivateData().GetLocalData().GetValue("minigame_tutorial", true);
    }

    int GetTutorialXP()
    {
        return SaveData.Instance.GetPrivateData().GetLocalData().GetValue("minigame_tutorial_xp", 0);
    }

    int GetTutorialCurrency()
    {
        return SaveData.Instance.GetPrivateData().GetLocalData().GetValue("minigame_tutorial_bn", 0);
    }

    /// <summary>
    /// Subscriptions made here are undone in OnDestroy under the same conditions, including the
    /// isActuallyAMinigame check on the scene switch.
    /// </summary>
    private void Start()
    {
        if (isActuallyAMinigame && SceneMgr.Instance)
        {
            SceneMgr.Instance.OnSceneAboutToSwitch += Instance_OnSceneAboutToSwitch;
        }
        
        if (DataMgr.Instance)
        {
            DataArray petcareConfig = DataMgr.Instance.GetFileArray("petcare_config");
            // Config gives percent per minute, turned into a fraction per second: for example 30
            // gives 0.3 / 60 = 0.005 per second.
            cleanlinessPerSecond = (petcareConfig.GetArrayWithTag("cleanliness").GetTaggedFloat("minigame_percent_per_minute") / 100) / 60;
            happinessPerSecond = (petcareConfig.GetArrayWithTag("happiness").GetTaggedFloat("minigame_percent_per_minute") / 100) / 60;
            fullnessPerSecond = (petcareConfig.GetArrayWithTag("fullness").GetTaggedFloat("minigame_percent_per_minute") / 100) / 60;

            // Rates tied to this minigame are read only once save data has loaded, because saved
            // per-profile values override the config defaults.
            if (dtaTag != String.Empty && SaveData.Instance.hasLoaded && isActuallyAMinigame)
            {
                DataArray minigames = DataMgr.Instance.GetFileArray("minigames");
                DataArray minigame = minigames.GetArrayWithTag(dtaTag);

                float xpPerMinute = minigame.GetTaggedFloat("base_xp_per_minute");
                // A saved dtaTag + "_xp_per_minute" wins over base_xp_per_minute; either is
                // divided by 60 for a per-second rate, so 120 gives 2 XP per second.
                xpPerSecond =
                    (SaveData.Instance.GetPrivateData().GetLocalData().GetValue(dtaTag + "_xp_per_minute",
                        xpPerMinute)) /60;

                float xpPerBNXP = minigame.GetTaggedFloat("base_xp_per_bn_xp");
                float xpPerBNCost = minigame.GetTaggedFloat("base_xp_per_bn_bn");

                float bnxpPerhour = 
                        SaveData.Instance.GetPrivateData().GetLocalData().GetValue(dtaTag + "_xp_per_bn_xp",
                            xpPerBNXP);

                float xpFromBN = 
                        SaveData.Instance.GetPrivateData().GetLocalData().GetValue(dtaTag + "_xp_per_bn_bn",
                            xpPerBNCost);

                // Ratio of the two values: for example 10 and 5 give 2 bonus XP for each unit of
                // currency earned.
                xpPerCurrency = bnxpPerhour / xpFromBN;
            }
        }


        if (TimeMgr.Instance)
        {
            TimeMgr.Instance.OnMinigamePaused += Instance_OnMinigamePaused;
            TimeMgr.Instance.OnMinigameUnpaused += Instance_OnMinigameUnpaused;
        }


        // The idle timer starts full, so accrual begins at once without any input.
        timeoutCounter = timeoutTime;

        if (MasterMusicPlayer.Instance)
        {
            MasterMusicPlayer.Instance.OnPlaybackStateChanged += Instance_OnPlaybackStateChanged;
        }

        if (resultsMode == ResultsMode.kAutoSession)
        {
            if (isActuallyAMinigame)
            {
                // Auto mode starts a session only for a real minigame; other scenes never enter a
                // session.
                StartSession();
            }
        }

        if(useHighFramerate)
        {
            // Raised for this scene only; OnDestroy calls InitializePlatforms.RestoreFramerate
            // when the same flag is set.
            Application.targetFrameRate = 60;
        }
    }

    /// <summary>
    /// Relays the TimeMgr minigame pause events with this Minigame as sender so scene scripts can
    /// listen here.
    /// </summary>
    private void Instance_OnMinigameUnpaused(object sender, System.EventArgs e)
    {
        if(OnMinigameUnpaused != null)
        {
            OnMinigameUnpaused(this, null);
        }
    }

    private void Instance_OnMinigamePaused(object sender, System.EventArgs e)
    {
        if (OnMinigamePaused != null)
        {
            OnMinigamePaused(this, null);
        }
    }

    public bool IsMinigamePaused()
    {
        // An open results screen counts as paused, just like a TimeMgr minigame pause.
        return TimeMgr.Instance.IsMinigamePaused() || GetResultScreenActive();
    }

    private void Instance_OnPlaybackStateChanged(MusicPlayer sender, MusicPlayer.PlaybackStateEventArgs e)
    {
        if (OnMusicStateChanged != null)
        {
            OnMusicStateChanged(this, null);
        }
    }

    private void Update()
    {
        if(!isActuallyAMinigame)
        {
            return;
        }

        // Any touch or held left mouse button refills the idle timer.
        if(Input.touchCount > 0 || Input.GetMouseButton(0))
        {
            timeoutCounter = timeoutTime;
        }

        timeoutCounter -= Time.deltaTime;
        // With timeoutTime 60, a minute without input drives the counter below 0 and stops accrual
        // until the next touch refills it.
        pauseUpdating = timeoutCounter < 0;

        if(!pauseUpdating)
        {
            // Only cleanliness, happiness, fullness and XP accrue by time; currency comes only
            // from SpawnCurrency.
            cleanlinessEarned += cleanlinessPerSecond * Time.deltaTime;
            happinessEarned += happinessPerSecond * Time.deltaTime;
            fullnessEarned += fullnessPerSecond * Time.deltaTime;
            xpEarned += xpPerSecond * Time.deltaTime;
        }
    }

    /// <summary>
    /// Intercepts scene switches during a session so the player confirms before leaving and still
    /// gets the results payout.
    /// </summary>
    private void Instance_OnSceneAboutToSwitch(object sender, SceneMgr.SceneAboutToSwitchArgs args)
    {
        if (!isActuallyAMinigame)
        {
            return;
        }
        if (!inSession)
        {
            return;
        }
        // Switching to the scene that is already current passes through untouched.
        if (args.GetScene() == GetComponent<Scene>().sceneType)
        {
            return;
        }

        // Going to the apartment lets the switch through and discards everything earned, without
        // results.
        if(args.GetScene() == "apartment")
        {
            currencyEarned = 0;
            xpEarned = 0;
            fullnessEarned = 0;
            happinessEarned = 0;
            cleanlinessEarned = 0;
            return;
        }

        // if we're done with the results screen, ignore the request altogether
        if (resultsScreen != null)
        {
            if (resultsScreen.GetPayoutComplete())
            {
                return;
            }
        }

        // From here the switch is cancelled, the game is paused, and a quit dialog decides what
        // happens next.
        args.Cancel();

        GameObject dialog = HUDMgr.Instance.CreateGenericDialog(HUDMgr.Instance.positiveChoicePrefab);
        GenericDialogUI genericDialog = dialog.GetComponent<GenericDialogUI>();
        SetQuitConfirmActive(true);
        TimeMgr.Instance.AddPauser(this);


        // Confirming leads to results, or straight out if nothing was earned; declining or closing
        // returns to the game.
        Action rightCb = GoToResultsIfNonZero;

        genericDialog.ConfigureLeftButton(true, TextDataMgr.Instance.GetString("minigame_quit_no"), ReturnToGame);
        genericDialog.ConfigureRightButton(true, TextDataMgr.Instance.GetString("minigame_quit_yes"), rightCb);
        genericDialog.SetCloseCallback(ReturnToGame);
        genericDialog.SetDescriptionToken("minigame_quit_desc");
        genericDialog.SetTitleToken("minigame_quit_title");
        // Remembered so that leaving from the results screen goes to the scene the player asked
        // for.
        exitScene = args.GetScene();
    }

    void ReturnToGame()
    {
        // Undoes the pause and the exit scene set when the switch was blocked.
        TimeMgr.Instance.RemovePauser(this);
        exitScene = "arcade";
        SetQuitConfirmActive(false);
    }

    void GoToResultsIfNonZero()
    {
        TimeMgr.Instance.RemovePauser(this);
        TimeMgr.Instance.RemoveMinigamePauser(this);
        // Each total is scaled by its buff multiplier and truncated: xpEarned 0.8 with multiplier
        // 1 gives (int)0.8 = 0, so with no currency and no score the results screen is skipped.
        if ((int)(xpEarned * GetXPMultiplier()) == 0 && (int)(currencyEarned * GetCurrencyMultiplier()) == 0 && currentScore == 0)
        {
            inSession = false;
            // Exits directly to exitScene with no results screen.
            ResultsScreenDone(true);
        }
        else
        {
            ShowResults(targetScene);
            playerQuitGame = true;
            inSession = false;
        }

        SetQuitConfirmActive(false);
    }

    /// <summary>
    /// Daily play count kept under two saved keys; a stored day index different from today's means
    /// today's count is 0.
    /// </summary>
    public bool HasRemainingDailyXP(out int numPlaysPerDay, out int numPlaysToday)
    {
        int dayIndex = SaveData.Instance.GetPrivateData().GetLocalData().GetValue(dtaTag + "_limit_day_idx", 0);
        int currentDay = TimeMgr.Instance.GetCurrentDayIndex();

        numPlaysPerDay = GetDataInt("daily_xp_plays");
        numPlaysToday = 0;

        if (dayIndex != currentDay)
        {
            numPlaysToday = 0;
        }
        else
        {
            numPlaysToday = SaveData.Instance.GetPrivateData().GetLocalData().GetValue(dtaTag + "_limit_plays", 0);
        }

        // For example, with daily_xp_plays 3 and 3 plays stored for today this returns false.
        return numPlaysToday < numPlaysPerDay;
    }

    /// <summary>
    /// Stores the count the caller passes, stamped with today's day index so HasRemainingDailyXP
    /// can tell the count is current.
    /// </summary>
    public void UpdateDailyPlays(int numPlaysToday)
    {
        int currentDay = TimeMgr.Instance.GetCurrentDayIndex();
        
        SaveData.Instance.GetPrivateData().GetLocalData().SetValue(dtaTag + "_limit_day_idx", currentDay);
        SaveData.Instance.GetPrivateData().GetLocalData().SetValue(dtaTag + "_limit_plays", numPlaysToday);
    }



    private void ShowResults(string targetScene = "")
    {
        // Only one results screen at a time; later calls do nothing while it exists.
        if (resultsScreen != null)
        {
            return;
        }

        resultScreenActive = true;

        var resultsParent = HUDMgr.Instance.CreateSceneDialog(resultsScreenPrefab);
        resultsScreen = resultsParent.GetComponent<MinigameResultsUI>();

        resultsScreen.SetMinigame(this);
        
        // The screen is created fully transparent.
        resultsScreen.GetComponent<UIWidget>().alpha = 0;

        // Puts the currency/XP and petcare HUD one depth above the results panel so they draw on
        // top of it.
        HUDMgr.Instance.SetXpAndCurrencyDepth(resultsScreen.GetComponentInParent<UIPanel>().depth+1);
        HUDMgr.Instance.SetPetcareDepth(resultsScreen.GetComponentInParent<UIPanel>().depth+1);

        if (InTutorial())
        {
            // Tutorial results show the saved tutorial currency and XP with no stat gains, and the
            // tutorial currency is added to the per-minigame currency stat.
            resultsScreen.SetValues(GetTutorialCurrency(), GetTutorialXP(), 0, 0, 0, GetProfileInt(dtaTag + "_high_score"), resultsScore, leaderboardId);
            SaveData.Instance.GetPrivateData().GetLocalData().ModifyValue(dtaTag + "_currency", GetTutorialCurrency());
        }
        else
        {
            HUDMgr.Instance.OutroMinigameHUD(true);
            // Currency also converts into XP before the cap: 40 XP plus 25 currency at 2 XP each
            // gives 90, which a max_xp of 80 cuts to 80.
            xpEarned = xpEarned + (currencyEarned * xpPerCurrency);
            if (xpEarned > GetDataInt("max_xp"))
                xpEarned = GetDataInt("max_xp");

            // Results get floored totals before any buff multiplier.
            resultsScreen.SetValues(
                Mathf.FloorToInt(currencyEarned),
                Mathf.FloorToInt(xpEarned),
                happinessEarned,
                cleanlinessEarned,
                fullnessEarned,
                GetProfileInt(dtaTag + "_high_score"), resultsScore, leaderboardId);
        }

        HUDMgr.Instance.IntroCurrencyAndXP();

        SaveData.Instance.GetPrivateData().GetLocalData().ModifyValue(dtaTag + "_sessions", 1);
        Dictionary<string, object> paramDict = new Dictionary<string, object>();
        paramDict.Add("top_score", GetProfileInt(dtaTag + "_high_score"));
        paramDict.Add("your_score", resultsScore);
        paramDict.Add("play_time", Time.time - sessionStartTime);
        // Analytics report the full buff multipliers applied to the totals, which can differ from
        // the unmultiplied values given to the results screen.
        paramDict.Add("bn_inflow", Mathf.FloorToInt(currencyEarned * GetTotalCurrencyMultiplier()) );
        paramDict.Add("xp_inflow", Mathf.FloorToInt(xpEarned * GetTotalXPMultiplier()) );

        Analytics.Instance.PostEvent("end_session_" + dtaTag, paramDict);

        // Totals and resultsScore are cleared once handed to the results screen, so the next
        // session starts from zero.
        xpEarned = 0;
        currencyEarned = 0;
        happinessEarned = 0;
        cleanlinessEarned = 0;
        fullnessEarned = 0;
        resultsScore = 0;

        // Read by ResultsScreenDone to choose between loading a scene and destroying the results
        // screen.
        this.targetScene = targetScene;

        // Toasts held during play appear only now, over the results.
        foreach (ToastData toastData in toastQueue)
        {
            HUDMgr.Instance.CreateToast(toastData);
        }
        toastQueue.Clear();

    }

    /// <summary>
    /// Called when the results screen is dismissed; exit selects between leaving the scene and
    /// continuing to play.
    /// </summary>
    public void ResultsScreenDone(bool exit)
    {
        xpEarned = 0;
        currencyEarned = 0;
        happinessEarned = 0;
        cleanlinessEarned = 0;
        fullnessEarned = 0;
        playerQuitGame = false;
        resultScreenActive = false;

        // Listeners to the result-state events read this through GetExitingFromResults.
        exitingFromResults = exit;
        if (OnResultStateChanged != null)
        {
            OnResultStateChanged(this, null);
        }
        if(OnResultStateChangedStatic != null)
        {
            OnResultStateChangedStatic(this, null);
        }

        if (exit)
        {
            // Leaving goes to exitScene and returns before any new session is started.
            SceneMgr.Instance.GoToScene(exitScene);
            Analytics.Instance.PostEvent("leave_minigame_" + dtaTag, null);
            return;
        }
        else
        {
            exitScene = "arcade";
        }

        if (resultsMode == ResultsMode.kAutoSession)
        {
            StartSession();
        }

        // Without a target scene the results screen is destroyed; after destruction Unity's null
        // comparison treats the field as null, so the guard in ShowResults lets a new screen be
        // made.
        if (targetScene != String.Empty && targetScene != null)
        {
            SceneMgr.Instance.GoToScene(targetScene);
        }
        else
        {
            if (resultsScreen)
            {
                Destroy(resultsScreen.gameObject);
            }
        }
    }

    public bool GetExitingFromResults()
    {
        // True only once exit was chosen and the results screen has closed.
        return exitingFromResults && !resultScreenActive;
    }

    public bool GetPlayerQuitGame()
    {
        return playerQuitGame;
    }

    public bool GetResultScreenActive()
    {
        return resultScreenActive;
    }

    public bool GetQuitConfirmScreenActive()
    {
        return quitConfirmScreenActive;
    }

    /// <summary>
    /// Releases this scene's hold on the Beatnik: clears requested animation, says the conversation
    /// token if one is set, and turns reactions back on.
    /// </summary>
    void OnDisable()
    {
        if (BeatnikMgr.Instance)
        {
            if (BeatnikMgr.Instance.currentBeatnik)
            {
                BeatnikMgr.Instance.currentBeatnik.animationController.ClearRequestState();
                if (justPlayedConversationID != String.Empty)
                {
                    BeatnikMgr.Instance.currentBeatnik.GetConversationTriggers().SayRandomIndexToken(justPlayedConversationID, 0, BeatnikConversation.ConversationType.kUndefined);
                }
            }
        }

        SetSilenced(false);
    }


    private void OnDestroy()
    {

        if (isActuallyAMinigame && SceneMgr.Instance)
        {
            SceneMgr.Instance.OnSceneAboutToSwitch -= Instance_OnSceneAboutToSwitch;
        }

        if (MasterMusicPlayer.Instance)
        {
            MasterMusicPlayer.Instance.OnPlaybackStateChanged -= Instance_OnPlaybackStateChanged;
        }

        if (TimeMgr.Instance)
        {
            TimeMgr.Instance.OnMinigamePaused -= Instance_OnMinigamePaused;
            TimeMgr.Instance.OnMinigameUnpaused -= Instance_OnMinigameUnpaused;
        }

        if (useHighFramerate)
        {
            InitializePlatforms.RestoreFramerate();
        }


        if (TimeMgr.Instance)
        {
            TimeMgr.Instance.RemoveMinigamePauser(this);
        }
    }

    /// <summary>
    /// Does nothing when the score is unchanged; otherwise saves a new high score if it is greater,
    /// saves the recent score and keeps the highest score for results.
    /// </summary>
    public void UpdateCurrentScore(int score)
    {
        if (currentScore != score)
        {
            int oldVal = 0;
            bool result = SetProfileIntIfGreater(dtaTag + "_high_score", score, out oldVal);
            SetProfileInt(dtaTag + "_recent_score", score);

            if (score > resultsScore)
                resultsScore = score;

            // A falling score, such as a new round starting from 0, ends the high-score streak.
            if (currentScore > score)
                highScoreThisStreak = false;

            currentScore = score;
            updatedScore = true;

            // Beating a stored 100 with 120 sets the flag; when the old value was 0, as on a first
            // play, it stays clear.
            if(result && !highScoreThisStreak && oldVal != 0)
            {
                highScoreThisStreak = true;
            }
        }
    }



    public void SubmitLeaderboardScore(int score)
    {
        SubmitLeaderboardScore(leaderboardId, score);
    }

    public void SubmitLeaderboardScore(string beatniksLeaderboardID, int score)
    {
        // The score is recorded in LeaderboardMgr under dtaTag, then passes through the same
        // tracking as UpdateCurrentScore.
        LeaderboardMgr.Instance.SetScore(dtaTag, score);
        UpdateCurrentScore(score);
        updatedScore = false;
    }

    public void OpenLeaderboard(string beatniksLeaderboardID)
    {
        if(GameServicesMgr.Instance != null)
        {
            GameServicesMgr.Instance.OpenLeaderboard(beatniksLeaderboardID);
        }
    }

    public void StopBGM()
    {
        SceneMgr.Instance.GetCurrentScene().SetBGM(null);
    }

    public void SetBGM(string newBGM)
    {
        SceneMgr.Instance.GetCurrentScene().SetBGM(newBGM);
    }

    public int GetCurrency()
    {
        return InventoryMgr.Instance.GetCurrency();
    }

    public void AddCurrency(int currency)
    {
        InventoryMgr.Instance.AddCurrency(currency, true);
    }

    /// <summary>
    /// Returns false, spending nothing, when the balance is too low.
    /// </summary>
    public bool SpendCurrency(int amountToSpend)
    {
        if (amountToSpend > GetCurrency())
        {
            return false;
        }
        InventoryMgr.Instance.SpendCurrency(amountToSpend);
        return true;
    }

    public int GetPremiumCurrency()
    {
        return InventoryMgr.Instance.GetPremiumCurrency();
    }

    public void AddPremiumCurrency(int currency)
    {
        InventoryMgr.Instance.AddPremiumCurrency(currency);
    }

    public bool SpendPremiumCurrency(int amountToSpend)
    {
        if (amountToSpend > GetPremiumCurrency())
        {
            BeatniksDebugMgr.Log("Can't afford!");
            return false;
        }
        InventoryMgr.Instance.SpendPremiumCurrency(amountToSpend);
        return true;
    }

    public bool IsMusicPlaying()
    {
        if (MasterMusicPlayer.Instance)
        {
            return MasterMusicPlayer.Instance.IsPlaying();
        }
        return false;
    }

    public void RequestAnimation(BeatnikAnimationController.AnimationState anim)
    {
        if (BeatnikMgr.Instance && BeatnikMgr.Instance.currentBeatnik)
        {
            BeatnikMgr.Instance.currentBeatnik.animationController.ExternalRequestState(anim, false);
        }
    }

    public void RequestAnimationInstant(BeatnikAnimationController.AnimationState anim)
    {
        if (BeatnikMgr.Instance && BeatnikMgr.Instance.currentBeatnik)
        {
            BeatnikMgr.Instance.currentBeatnik.animationController.ExternalRequestState(anim, true);
        }
    }

    public void ClearRequestedAnimation()
    {
        if (BeatnikMgr.Instance && BeatnikMgr.Instance.currentBeatnik)
        {
            BeatnikMgr.Instance.currentBeatnik.animationController.ClearRequestState();
        }
    }

    public void AddHappiness(float delta)
    {
        happinessEarned += delta;
    }

    public void AddFullness(float delta)
    {
        fullnessEarned += delta;
    }

    public void AddCleanliness(float delta)
    {
        cleanlinessEarned += delta;
    }

    public float GetDataFloat(string name)
    {
        // Returns 0 when DataMgr is missing; otherwise reads the named value from this minigame's
        // config entry.
        if (!DataMgr.Instance) return 0;
        return DataMgr.Instance.GetFileArray("minigames").GetArrayWithTag(dtaTag).GetTaggedFloat(name);
    }

    public int GetDataInt(string name)
    {
        if (!DataMgr.Instance)
            return 0;
        return DataMgr.Instance.GetFileArray("minigames").GetArrayWithTag(dtaTag).GetTaggedInt(name);
    }

    /// <summary>
    /// Works on a copy, so the caller's array keeps its order.
    /// </summary>
    public GameObject[] UScriptReshuffle(GameObject[] list)
    {
        GameObject[] retArr = new GameObject[list.Length];
        list.CopyTo(retArr, 0);
        retArr.Reshuffle();
        BeatniksDebugMgr.Log(retArr.Length);
        return retArr;
    }

    public static string GetCurrencyBuffName(string name)
    {
        return name + "_bn_buff";
    }

    public static string GetXPBuffName(string name)
    {
        return name + "_xp_buff";
    }

    public static string GetTitleToken(string name)
    {
        return DataMgr.Instance.GetFileArray("minigames").GetArrayWithTag(name).
            GetTaggedString("title_token");
    }

    public float GetCurrencyMultiplier()
    {
        // A missing buff reads as multiplier 1.
        return SaveData.Instance.GetPrivateData().GetLocalData().GetBuffVal(GetCurrencyBuffName(dtaTag), 1);
    }

    public float GetXPMultiplier()
    {
        return SaveData.Instance.GetPrivateData().GetLocalData().GetBuffVal(GetXPBuffName(dtaTag), 1);
    }

    public float GetTotalCurrencyMultiplier()
    {
        // The per-minigame buff times the global multiplier: 2 and 1.5 give 3.
        return GetCurrencyMultiplier() * InventoryMgr.Instance.GetCurrencyMultiplier();
    }

    public float GetTotalXPMultiplier()
    {
        return GetXPMultiplier() * XPMgr.Instance.GetXPMultiplier();
    }

    /// <summary>
    /// In a minigame the count goes into currencyEarned, paid out at results, and into the
    /// per-minigame currency stat; elsewhere it is given at once through the HUD.
    /// </summary>
    public void SpawnCurrency(int count, Transform source, bool preMultiplied = false)
    {
        if (isActuallyAMinigame)
        {
            currencyEarned = currencyEarned + count;
            // preMultiplied skips the HUD flying-coin effect, which is how
            // GiveCurrencyWithoutSpawning adds currency silently.
            if (!preMultiplied)
            {
                HUDMgr.Instance.GiveFakeBeatnickels(count, source.transform.position, false);
            }

            SaveData.Instance.GetPrivateData().GetLocalData().ModifyValue(dtaTag + "_currency", count);
        }
        else
        {            
            HUDMgr.Instance.GiveBeatnickels(count, source.position, false, true);
        }
    }

    public void SpawnCurrency(int count, GameObject source)
    {   
        SpawnCurrency(count, source.transform);
        
    }

    public void GiveCurrencyWithoutSpawning(int count, GameObject source)
    {
        SpawnCurrency(count, source.transform, true);
    }

    public void AddXP(int xp)
    {
        xpEarned += xp;
    }

    public void SpawnPremiumCurrency(int count, Transform source)
    {
        HUDMgr.Instance.GiveBeatbucks(count, source.position, false);
    }

    public void SpawnPremiumCurrency(int count, GameObject source)
    {
        SpawnPremiumCurrency(count, source.transform);
    }

    public void SetSilenced(bool b)
    {
        if (BeatnikMgr.Instance)
        {
            if (BeatnikMgr.Instance.currentBeatnik)
            {
                BeatnikMgr.Instance.currentBeatnik.GetComponent<BeatnikAudioReactions>().SetSilenced(b);
            }
        }
    }

    public void SetProfileBool(string name)
    {
        SaveData.Instance.GetPrivateData().GetLocalData().SetValue(name, true);
    }

    public void AwardAchievement(string achievement)
    {
        AchievementMgr.Instance.AwardAchievement(achievement, false);
    }

    public bool SetProfileIntIfGreater(string name, int value)
    {
        int oldVal = 0;
        return SetProfileIntIfGreater(name, value, out oldVal);
    }

    /// <summary>
    /// Writes only when strictly greater, so an equal value returns false; oldVal is always the
    /// stored value before the call, defaulting to 0.
    /// </summary>
    public bool SetProfileIntIfGreater(string name, int value, out int oldVal)
    {
        int existingVal = SaveData.Instance.GetPrivateData().GetLocalData().GetValue(name, 0);
        oldVal = existingVal;

        if (value > existingVal)
        {
            SetProfileInt(name, value);
            return true;
        }
        return false;
    }

    public void SetProfileInt(string name, int value)
    {
        SaveData.Instance.GetPrivateData().GetLocalData().SetValue(name, value);
    }

    public void ProfileIntDelta(string name, int value)
    {
        SaveData.Instance.GetPrivateData().GetLocalData().ModifyValue(name, value);
    }

    public int GetProfileInt(string name)
    {
        return SaveData.Instance.GetPrivateData().GetLocalData().GetValue(name, 0);
    }

    /// <summary>
    /// Saves stay blocked until EndSession unblocks them.
    /// </summary>
    public void StartSession()
    {
        SaveData.Instance.BlockSaves();

        inSession = true;
        sessionStartTime = Time.time;

        if (Analytics.Instance)
        {
            var paramDict = new Dictionary<string, object>();
            // Play count for this instance only, incremented only when Analytics exists.
            paramDict.Add("plays", ++numberPlays);
            Analytics.Instance.PostEventWithTimestamp("start_session_" + dtaTag, paramDict);
        }
    }

    /// <summary>
    /// Ends the session and opens results without a target scene, so continuing from results stays
    /// in this scene.
    /// </summary>
    public void EndSession()
    {
        SaveData.Instance.UnblockSaves();

        inSession = false;

        ShowResults(String.Empty);

        if (highScoreThisStreak)
        {
            string toastString = TextDataMgr.Instance.GetString("toast_high_score");
            HUDMgr.Instance.CreateToast(toastString, ToastType.kMinigame, null, false);
        }
    }

    public void SetMinigameResultsOpen(bool setting)
    {
        resultScreenActive = setting;
        if (OnResultStateChanged != null)
        {
            OnResultStateChanged(this, null);
            BeatniksDebugMgr.Log("results changed");
        }
        if (OnResultStateChangedStatic != null)
        {
            OnResultStateChangedStatic(this, null);
        }
    }

    public void SetQuitConfirmActive(bool active)
    {
        BeatniksDebugMgr.Log("QCA set to  " + active);
        // Listeners are told only when the state actually changes.
        if(quitConfirmScreenActive != active)
        {
            quitConfirmScreenActive = active;
            if (OnQuitConfirmStateChanged != null)
            {
                OnQuitConfirmStateChanged(this, null);
            }
        }
        
    }

    /// <summary>
    /// Unity calls this with false on resume; a running, unpaused session then shows a paused
    /// popup.
    /// </summary>
    public void OnApplicationPause(bool paused)
    {
        if(isActuallyAMinigame && !paused)
        {
            if(InSession() && !TimeMgr.Instance.IsMinigamePaused() && !GetQuitConfirmScreenActive())
            {
                OpenPausedPopup();
            }
        }
    }

    public void OpenPausedPopup()
    {
        // The quit-confirm flag is reused, so the popup counts as an open dialog until it is
        // closed.
        SetQuitConfirmActive(true);
        GameObject dialog = HUDMgr.Instance.CreateGenericDialog(HUDMgr.Instance.positiveDialogPrefab);
        GenericDialogUI genericDialog = dialog.GetComponent<GenericDialogUI>();

        Action cb = delegate ()
        {
            SetQuitConfirmActive(false);
        };

        genericDialog.SetCloseCallback(cb);
        genericDialog.SetDescriptionToken("minigame_paused_desc");
        genericDialog.SetTitleToken("minigame_paused_title");
        genericDialog.ConfigureHelpButton(false, null);
    }

    public void SendEvent(string eventName)
    {
        EventMgr.Instance.ReportGameEvent(eventName);
    }

    public string GetString(string token)
    {
        return TextDataMgr.Instance.GetString(token);
    }

    public bool InSession()
    {
        return inSession;
    }

    public void AddToToastQueue(ToastData toastData)
    {
        toastQueue.Add(toastData);
    }


    public static int GetHighScore(string tag)
    {
        return SaveData.Instance.GetPrivateData().GetLocalData().GetValue(tag + "_high_score", 0);
    }

    /// <summary>
    /// Gives the same key that GetHighScore and UpdateCurrentScore use.
    /// </summary>
    public static string GetHighScoreProfileIntName(string tag)
    {
        return tag + "_high_score";
    }

}
