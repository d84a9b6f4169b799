/*
 * Tracks experience and levels for the current beatnik and grants the per-level rewards listed in
 * the "levels" data file. When DataMgr reports an update, it reads the level cap, the music buff
 * base values, the perma buff amount and the per-level unlock tables. When save data loads, it
 * reapplies rewards already received and starts redeeming any that are still owed. XP enters
 * through AddPartialXPToCurrentBeatnik or AddXPToCurrentBeatnik, is scaled by a multiplier built
 * from music, food and perma buffs, and rolls the beatnik up through levels until the cap. Each
 * level is raised as soon as enough XP arrives, but its rewards are redeemed one at a time by
 * ReceiveNextUnredeemedReward, which opens a popup and waits for LevelUpUIDestroyed before moving
 * on. Update suspends the buff timers while music is supplying credit and resumes them when it
 * stops.
 */
using System.Collections.Generic;
using UnityEngine;
using P31RestKit;
using System;

//XP Mgr
public class XPMgr : MonoBehaviour {
    #region singleton instance
    /// <summary>
    /// Set in Awake to the latest instance and cleared in OnDestroy only if it still refers to this
    /// object, so a newer instance is not wiped out.
    /// </summary>
    public static XPMgr Instance { get; private set; }
    #endregion

    /// <summary>
    /// Raised by AddXPToCurrentBeatnik with the XP now held within the current level after any
    /// level ups, not the amount just gained.
    /// </summary>
    public delegate void ActiveBeatnikXPGainedHandler(object sender, int newXP);
    public event ActiveBeatnikXPGainedHandler OnActiveBeatnikXPGained;

    /// <summary>
    /// Keys into the save's local data. The music buff values fall back to the base values from the
    /// levels file when the keys are absent.
    /// </summary>
    public const string kXPMusicBuffMultName            = "xp_music_buff_mult";
    const string kXPMusicBuffMinsPerSongName            = "xp_music_buff_time_per_song";
    const string kXPMusicBuffMaxSongsName               = "xp_music_buff_max_songs";
    /// <summary>
    /// This name is used both as a TimeMgr timer and as the countdown timer in local data that
    /// out-of-app songs extend.
    /// </summary>
    const string kXPBuffTimerName                       = "xp_buff_timer";
    /// <summary>
    /// This name is used as a TimeMgr timer and as the buff time/value key in local data.
    /// </summary>
    const string kXPFoodBuffTimerName                   = "xp_food_buff";
    /// <summary>
    /// The tutorial flag defaults to true when absent, so multiplied XP is dropped and the
    /// multiplier stays 1 until the flag is stored as false.
    /// </summary>
    const string kXPTutorialName                        = "xp_tutorial"; 
    /// <summary>
    /// Written true when a level-up popup is shown, and false on save load and when the popup
    /// closes.
    /// </summary>
    const string kLevelUpUIOpenName                     = "opened_levelup_ui";
    const string kXPPermaBuffName                       = "xp_perma_buff";

    /// <summary>
    /// Pairs a level with the beatnik part that evolves there. Entries are built from "evolve"
    /// rewards in DetermineUnlockLevels.
    /// </summary>
    public struct EvolutionInfo
    {
        public int                              level;
        public BeatnikParts                     part;
        public EvolutionInfo(int level, BeatnikParts part)
        {
            this.level = level;
            this.part = part;
        }
    }

    /// <summary>
    /// Non-null while a level-up popup is open. ReceiveNextUnredeemedReward returns early while it
    /// is set, so rewards are redeemed one popup at a time.
    /// </summary>
    GameObject                                  levelUpUI                               = null;

    /// <summary>
    /// Fired once per level gained, from JustLeveledUp.
    /// </summary>
    public DefaultHandler                       OnLevelUp;
    public DefaultHandler                       OnReceivedLevelRewards;

    int                                         levelCap;
    /// <summary>
    /// XP needed to go from the current level to the next one. It is 0 when the levels file has no
    /// row for the next level.
    /// </summary>
    int                                         xpToNextLevel;

    float                                       xpBaseMusicBuffMult;
    float                                       xpBaseMusicBuffMinsPerSong;
    int                                         xpBaseMusicBuffMaxSongs;
    /// <summary>
    /// Holds 2 only until data arrives; Instance_OnDataUpdated overwrites it from the "global"
    /// file.
    /// </summary>
    float                                       xpPermaBuffAmount                       = 2f;
    /// <summary>
    /// Set on save load when the received rewards level trails the beatnik level. While true,
    /// closing a popup chains to the next owed reward.
    /// </summary>
    bool                                        clearBuffer                              = false;
    bool                                        activePopup                              = false;
    /// <summary>
    /// The previous frame's HasActiveMusicBuff result, so Update only touches timers on a change.
    /// </summary>
    bool                                        wasReceivingActiveMusicBuff;

    /// <summary>
    /// Fractional XP carried between AddPartialXPToCurrentBeatnik calls, kept in [0,1).
    /// </summary>
    float                                       partialXP                                = 0;

    /// <summary>
    /// Each unlock table maps an item id to the level that unlocks it, and is rebuilt on every data
    /// update.
    /// </summary>
    public Dictionary<string, int>              accessoryUnlockLevels;
    public Dictionary<string, int>              furnitureUnlockLevels;
    public Dictionary<string, int>              ingredientUnlockLevels;
    public Dictionary<string, int>              foodUnlockLevels;
    public Dictionary<string, int>              recipeUnlockLevels;
    public Dictionary<string, int>              buildingUnlockLevels;
    public Dictionary<string, int>              outfitUnlockLevels;
    public Dictionary<string, int>              minigameUnlockLevels;
    public Dictionary<string, int>              xpMultiplierUnlockLevels;
    public List<EvolutionInfo>                  evolutionLevels;

    //MONO-BEHAVIOURS

    void Awake()
    {
        Instance                                                            = this;
    }

    void OnDestroy()
    {
        // Another instance may have replaced the singleton since this one awoke.
        if (Instance == this) {
            Instance                                                        = null;
        }

        // Other managers may already be destroyed during teardown, so each unsubscribe is guarded.
        if (BeatnikMgr.Instance != null) {
            BeatnikMgr.Instance.OnCurrentBeatnikChanged                     -= Instance_OnCurrentBeatnikChanged;
        }
        if (DataMgr.Instance != null) {
            DataMgr.Instance.OnDataUpdated                                  -= Instance_OnDataUpdated;
        }
        if (SaveData.Instance != null) {
            SaveData.Instance.OnDataLoaded                                  -= Instance_OnDataLoaded;
        }
        if (SongCreditor.Instance != null) {
            SongCreditor.Instance.OnCreditSong                              -= Instance_OnCreditSong;
        }
    }

    void Start()
    {
        // Requires all four singletons to exist by this object's Start.
        BeatnikMgr.Instance.OnCurrentBeatnikChanged                         += Instance_OnCurrentBeatnikChanged;
        DataMgr.Instance.OnDataUpdated                                      += Instance_OnDataUpdated;
        SaveData.Instance.OnDataLoaded                                      += Instance_OnDataLoaded;
        SongCreditor.Instance.OnCreditSong                                  += Instance_OnCreditSong;

        //in case data is already finished loading when we run this script
        //finalize reference data
        if (DataMgr.Instance.hasFinalized) {
            // Called directly with null arguments, since an update that finished earlier will not
            // be raised again for this listener.
            Instance_OnDataUpdated(null, null);
        }
    }

    void Update()
    {
        //music buff compule timers.
        if (HasActiveMusicBuff()) {
            // On the change from silent to playing, both buff timers are suspended, so their time
            // is not spent while music itself grants the buff.
            if (wasReceivingActiveMusicBuff == false) {
                //paused

                TimeMgr.Instance.SuspendTimer(kXPBuffTimerName);
                TimeMgr.Instance.SuspendTimer(kXPFoodBuffTimerName);
            }

            wasReceivingActiveMusicBuff                                     = true;
        } else {
            // On the change from playing to silent, both timers continue from where they were
            // suspended.
            if (wasReceivingActiveMusicBuff == true) {
                //unpaused

                TimeMgr.Instance.ResumeTimer(kXPBuffTimerName);
                TimeMgr.Instance.ResumeTimer(kXPFoodBuffTimerName);
            }

            wasReceivingActiveMusicBuff                                     = false;
        }
    }

    void Instance_OnCreditSong(object sender, SongCreditor.SongCreditEventArgs e)
    {
        //save data isn't ready yet, but also song is being played
        if (!SaveData.Instance.hasLoaded) {
            // Credits that arrive before the save is loaded are dropped without extending any
            // timer.
            BeatniksDebugMgr.LogError("Crediting with song when save data not loaded");
            return;
        }

        //try to apply to buff time!
        if (e.source == SongSource.kOutOfAppFacebook || e.source == SongSource.kOutOfAppLocal) {
            // Only out-of-app songs extend the timer: remaining seconds plus the per-song seconds.
            // For example, 30 s left and 0.5 minutes per song stores 60 s. The max-songs value is
            // not applied here.
            float eventTimer                                            = GetCurrentBeatnikMusicBuffRemainingTime();

            eventTimer                                                  = eventTimer + GetCurrentBeatnikMusicBuffTimePerSong();

            //store
            SaveData.Instance.GetPrivateData().GetLocalData().SetCountdownTimer(kXPBuffTimerName, eventTimer);
        }
    }

    void Instance_OnDataUpdated(object sender, System.EventArgs e)
    {
        //get reference to base levels
        DataArray levels                                                = DataMgr.Instance.GetFileArray("levels");

        //set everything up
        levelCap                                                        = levels.GetTaggedInt("level_cap");
        // Base values used when local data has no override for the music buff.
        xpBaseMusicBuffMult                                             = levels.GetTaggedFloat("base_xp_music_buff_mult");
        xpBaseMusicBuffMinsPerSong                                      = levels.GetTaggedFloat("base_xp_music_buff_time_per_song");
        xpBaseMusicBuffMaxSongs                                         = levels.GetTaggedInt("base_xp_music_buff_max_songs");
        xpPermaBuffAmount                                               = DataMgr.Instance.GetFileArray("global").GetTaggedFloat("xp_perma_buff_amount");

        // Order matters: levelCap must be set before DetermineUnlockLevels, which scans levels 0
        // through the cap.
        CacheXPToNextLevel();
        DetermineUnlockLevels();
    }

    void Instance_OnDataLoaded(object sender, System.EventArgs e)
    {
        // Iterates the minigame and building tables, so it relies on Instance_OnDataUpdated having
        // run before the save finishes loading.
        FixupDataChanges();

        CacheXPToNextLevel();

        //clear level ups if they missed report
        clearBuffer                                                     = (GetCurrentBeatnikReceivedRewardsLevel() < GetCurrentBeatnikLevel());

        //do not show level ups
        SaveData.Instance.GetPrivateData().GetLocalData().SetValue(kLevelUpUIOpenName, false);

        // Starts redeeming the first owed level, if any.
        ReceiveNextUnredeemedReward();
    }

    /// <summary>
    /// Reapplies rewards already received on load. It unlocks minigames and awards building unlocks
    /// whose level is at or below the received rewards level, then walks levels 0 upward setting
    /// appetite from each "beatnik_float appetite" entry, so the highest received level's value is
    /// left in place.
    /// </summary>
    void FixupDataChanges()
    {
        foreach (KeyValuePair<string, int> kvp in minigameUnlockLevels) {
            if (kvp.Value <= GetCurrentBeatnikReceivedRewardsLevel()) {
                UnlockMgr.Instance.GetData(kvp.Key).SetUnlocked();
            }
        }

        foreach (KeyValuePair<string, int> kvp in buildingUnlockLevels) {
            if (kvp.Value <= GetCurrentBeatnikReceivedRewardsLevel()) {
                // Builds the reward from text of the same shape as a level reward entry, so
                // TaskReward handles it like any other building unlock.
                TaskReward tr                                           = TaskReward.RewardFromDta(new DataArray("(unlock_building " + kvp.Key + ")"));
                tr.Award();
            }
        }

        for (int j = 0; j <= GetCurrentBeatnikReceivedRewardsLevel(); ++j) {
            DataArray levelReward                                       = GetLevelRewardArray(j);

            if (levelReward == null) {
                continue;
            }

            // Entries start at node 1, matching how ReceiveRewards and DetermineUnlockLevels read
            // the same array.
            for (int i = 1; i < levelReward.GetNumNodes(); ++i) {
                //dataArray is like (unlock_ingredient ingredient_id) or
                //(beatnik_float appetite 1.5)
                DataArray dataArray                                     = levelReward.GetArray(i);
                DataArray unlockArray                                   = dataArray.GetArray(0);

                // A malformed entry is logged and skipped without stopping the remaining levels.
                try {
                    string reward                                       = unlockArray.GetString(0);
                    // Applied only when a current beatnik exists. Other reward kinds are ignored
                    // here.
                    if (reward == "beatnik_float" && unlockArray.GetString(1) == "appetite" && BeatnikMgr.Instance.currentBeatnik) {
                        BeatnikMgr.Instance.currentBeatnik.GetPrivateData().SetValue("appetite", unlockArray.GetFloat(2));
                    }
                } catch (Exception e) {
                    Debug.LogException(e);
                }
            }
        }
    }

    void Instance_OnCurrentBeatnikChanged(object sender, BeatnikMgr.BeatnikArgs args)
    {
        // Each beatnik has its own level, so the cached requirement must be re-read.
        CacheXPToNextLevel();
    }

    void CacheXPToNextLevel()
    {
        //get levels array
        int xpToReach                                                   = GetCurrentBeatnikLevel() + 1;

        DataArray levels                                                = DataMgr.Instance.GetFileArray("levels").GetArrayWithTag("levels");
        DataArray levelArray                                            = levels.GetArrayWithTag(xpToReach);

        if (levelArray != null) {
            xpToNextLevel                                               = levelArray.GetTaggedInt("xp");
        } else {
            xpToNextLevel                                               = 0;
        }
    }

    public int GetCurrentBeatnikLevel()
    {
        // A missing current beatnik reads as level 0. The received level and XP getters below
        // likewise return 0 in that case.
        return BeatnikMgr.Instance.currentBeatnik == null ? 0 : BeatnikMgr.Instance.currentBeatnik.GetBrain().GetLevel();
    }

    public void SetCurrentBeatnikLevel(int level)
    {
        // Does nothing when there is no current beatnik, as do the other setters here.
        if (BeatnikMgr.Instance.currentBeatnik != null) {
            BeatnikMgr.Instance.currentBeatnik.GetBrain().SetLevel(level);
        }
    }

    public int GetCurrentBeatnikXPThisLevel()
    {
        return BeatnikMgr.Instance.currentBeatnik == null ? 0 : BeatnikMgr.Instance.currentBeatnik.GetBrain().GetXPThisLevel();
    }

    void SetCurrentBeatnikXPThisLevel(int xp)
    {
        if (BeatnikMgr.Instance.currentBeatnik != null) {
            BeatnikMgr.Instance.currentBeatnik.GetBrain().SetXPThisLevel(xp);
        }
    }

    public int GetCurrentBeatnikReceivedRewardsLevel()
    {
        return BeatnikMgr.Instance.currentBeatnik == null ? 0 : BeatnikMgr.Instance.currentBeatnik.GetBrain().GetReceivedRewardsLevel();
    }

    void SetCurrentBeatnikReceivedRewardsLevel(int level)
    {
        if (BeatnikMgr.Instance.currentBeatnik != null) {
            BeatnikMgr.Instance.currentBeatnik.GetBrain().SetReceivedRewardsLevel(level);
        }
    }

    public int GetLevelCap()
    {
        return levelCap;
    }

    public int GetCurrentBeatnikTotalXPToNextLevel()
    {
        return xpToNextLevel;
    }

    /// <summary>
    /// Returns the entry for a pending evolution part if one is below kTopMost. Otherwise it
    /// returns the first entry above the current level. It falls back to level 40 with kNone at the
    /// cap or when nothing matches.
    /// </summary>
    public EvolutionInfo GetNextEvolutionInfo()
    {
        int level = GetCurrentBeatnikLevel();
        BeatnikParts part = EvolutionMgr.Instance.GetActiveBeatnikPendingEvolution();

        // Relies on BeatnikParts ordering: values below kTopMost count as a pending evolution.
        if (part < BeatnikParts.kTopMost) {
            foreach (EvolutionInfo info in evolutionLevels) {
                if (part == info.part) {
                    return info;
                }
            }
        } else {
            if (level == GetLevelCap()) {
                return new EvolutionInfo(40, BeatnikParts.kNone);
            }

            // evolutionLevels is filled in ascending level order, so the first entry above the
            // current level is the nearest one.
            foreach (EvolutionInfo info in evolutionLevels) {
                if (level < info.level) {
                    return info;
                }
            }
        }

        return new EvolutionInfo(40, BeatnikParts.kNone);
    }

    /// <summary>
    /// Reads the requirement for the given level's row directly, without touching the cached field.
    /// </summary>
    public int GetCurrentBeatnikTotalXPToNextLevel(int level)
    {
        //get levels array
        DataArray levels                                            = DataMgr.Instance.GetFileArray("levels").GetArrayWithTag("levels");
        DataArray levelArray                                        = levels.GetArrayWithTag(level);

        if (levelArray != null) {
            return levelArray.GetTaggedInt("xp");
        } else {
            return 0;
        }
    }

    /// <summary>
    /// Accumulates fractions and forwards whole points. For example, 0.6 carried plus 0.7 gives
    /// 1.3, so 1 point is added and 0.3 is kept.
    /// </summary>
    public void AddPartialXPToCurrentBeatnik(float xp, bool useMultiplier=true)
    {
        //check for tutorial, don't add xp during that time.
        if (useMultiplier && IsInTutorial()) {
            return;
        }

        if (useMultiplier) {
            xp                                                          *= GetXPMultiplier();
        }

        partialXP                                                       += xp;

        if (partialXP >= 1) {
            int discretePoints                                          = Mathf.FloorToInt(partialXP);
            partialXP                                                   -= discretePoints;
            partialXP                                                   = Mathf.Clamp01(partialXP);

            // Passes false because the multiplier and tutorial check were already applied to the
            // fraction.
            AddXPToCurrentBeatnik(discretePoints, false);
        }
    }

    public void AddXPToCurrentBeatnik(int xp, bool useMultiplier=true)
    {
        //check for tutorial, don't add xp during that time.
        if (useMultiplier && IsInTutorial()) {
            return;
        }

        if (useMultiplier) {
            // The scaled value is truncated. For example, 3 XP at ×1.5 adds 4.
            xp                                                          = (int)((float)xp * GetXPMultiplier());
        }

        int      thisLevel                                              = GetCurrentBeatnikXPThisLevel();
        // This local shadows the field and is refreshed after each level up in the loop below.
        int      xpToNextLevel                                          = GetCurrentBeatnikTotalXPToNextLevel();

        // At the cap, XP is reset to 0 and no event is raised.
        if (GetCurrentBeatnikLevel() >= GetLevelCap()) {
            SetCurrentBeatnikXPThisLevel(0);
            return;
        }

        // Example: level 2 with 80 XP gains 50 and needs 100. The total of 130 raises the beatnik
        // to level 3 with 30 left; if level 3 needs 150, the loop stops and 30 is stored.
        int total                                                       = thisLevel + xp;

        // A requirement of 0 from a missing row keeps this loop raising levels until the cap.
        while (total >= xpToNextLevel && GetCurrentBeatnikLevel() < GetLevelCap()) {
            int currentLevel                                            = GetCurrentBeatnikLevel();
            SetCurrentBeatnikLevel(currentLevel + 1);

            total                                                       -= xpToNextLevel;

            // JustLeveledUp recaches the field, so the getter below returns the new level's
            // requirement.
            JustLeveledUp();

            xpToNextLevel                                               = GetCurrentBeatnikTotalXPToNextLevel();
        }

        if (GetCurrentBeatnikLevel() >= GetLevelCap()) {
            // Leftover XP is discarded once the cap is reached.
            total                                                       = 0;
        }

        SetCurrentBeatnikXPThisLevel(total);

        if (OnActiveBeatnikXPGained != null) {
            OnActiveBeatnikXPGained(this, total);
        }
    }

    /// <summary>
    /// Handles one gained level: it notifies listeners, recaches the next requirement and posts
    /// analytics. It does not grant rewards; those stay owed until ReceiveNextUnredeemedReward
    /// handles them.
    /// </summary>
    void JustLeveledUp()
    {
        if (OnLevelUp != null) {
            OnLevelUp(this, null);
        }

        CacheXPToNextLevel();

        //analytics
        Analytics.Instance.PostEvent("level_up", new Dictionary<string, object>() { 
            { "level", GetCurrentBeatnikLevel() }
        });

        Analytics.Instance.PostSetOne("xp_level", GetCurrentBeatnikLevel());
    }

    /// <summary>
    /// Called when the level-up popup goes away. It clears the open state and, while catching up on
    /// rewards owed from load, continues with the next owed level.
    /// </summary>
    public void LevelUpUIDestroyed()
    {
        levelUpUI                                           = null;
        activePopup                                         = false;

        SaveData.Instance.GetPrivateData().GetLocalData().SetValue(kLevelUpUIOpenName, false);

        if (clearBuffer) {
            // Catching up stops once the received rewards level equals the beatnik level.
            if (GetCurrentBeatnikReceivedRewardsLevel() == GetCurrentBeatnikLevel()) {
                clearBuffer                                 = false;
            } else {
                ReceiveNextUnredeemedReward();
            }
        }
    }

    /// <summary>
    /// Redeems only the level just above the received rewards level. For level 2 and above it opens
    /// a popup and then waits for LevelUpUIDestroyed before redeeming more.
    /// </summary>
    public void ReceiveNextUnredeemedReward()
    {
        if (levelUpUI != null) {
            return;
        }

        if (GetCurrentBeatnikReceivedRewardsLevel() < GetCurrentBeatnikLevel()) {
            int level                                       = GetCurrentBeatnikReceivedRewardsLevel() + 1;

            ReceiveRewards(level);

            //show UI if this isn't the first level, and there's nothing to actually show (we can do a rapid scan)
            if (level == 1) {
                // Level 1 is redeemed without a popup, and the recursion moves straight on to
                // level 2 if it is owed. The inner call's event fires before this call's.
                ReceiveNextUnredeemedReward();
            } else {
                //show the level up ui
                levelUpUI                                   = HUDMgr.Instance.CreateGenericDialog(SharedResources.Instance.levelUpPopup);
                levelUpUI.GetComponent<LevelUpUI>().Initialize(level);
                activePopup                                 = true;

                //show a popup
                SaveData.Instance.GetPrivateData().GetLocalData().SetValue(kLevelUpUIOpenName, true);
            }

            if (OnReceivedLevelRewards != null) {
                OnReceivedLevelRewards(this, null);
            }
        }
    }

    /// <summary>
    /// Grants every owed level in ascending order without showing any UI.
    /// </summary>
    void ReceiveAllUnredeemedRewards()
    {
        for (int i = GetCurrentBeatnikReceivedRewardsLevel() + 1; i <= GetCurrentBeatnikLevel(); i++) {
            Instance.ReceiveRewards(i);
        }
    }

    /// <summary>
    /// Returns the "rewards" array of a level's row, or null when the levels file has no such row.
    /// Callers skip null.
    /// </summary>
    public DataArray GetLevelRewardArray(int level)
    {
        DataArray levels                                    = DataMgr.Instance.GetFileArray("levels").GetArrayWithTag("levels");
        DataArray levelArray                                = levels.GetArrayWithTag(level);

        if (levelArray != null) {
            return levelArray.GetArrayWithTag("rewards");
        }

        return null;
    }

    //level can not be the players level, BUT SHOULD be current level in above chain
    public void ReceiveRewards(int level)
    {
        // Each entry's first element is the reward spec handed to TaskReward. The entry itself
        // also carries a tagged reward_type.
        DataArray levelReward                               = GetLevelRewardArray(level);

        if (levelReward != null) {
            for (int i = 1; i < levelReward.GetNumNodes(); ++i) {
                //dataArray is like (unlock_ingredient ingredient_id) or
                //(beatnik_float appetite 1.5)
                DataArray dataArray                         = levelReward.GetArray(i);
                DataArray unlockArray                       = dataArray.GetArray(0);
                TaskReward reward                           = TaskReward.RewardFromDta(unlockArray);

                reward.Award();

                //blinger works around these rewards
                LevelRewardType type                        = (LevelRewardType)dataArray.GetTaggedInt("reward_type");

                // Game rewards also set the arcade blinger.
                if (type == LevelRewardType.kGame) {
                    CityNewBlinger.SetBlinger(CityNewBlinger.BlingerType.kArcade, true);
                }
            }
        }

        //treat as though we've received rewards
        SetCurrentBeatnikReceivedRewardsLevel(level);
    }

    //"Buff" amounts are absolute such that -0.2 means 0.2 minutes per song (12 seconds)
    public float GetCurrentBeatnikMusicBuffMult()
    {
        // Reads the override stored in local data, falling back to the base value from the levels
        // file.
        return SaveData.Instance.GetPrivateData().GetLocalData().GetValue(kXPMusicBuffMultName, xpBaseMusicBuffMult);
    }

    public int GetCurrentBeatnikMusicMaxOutOfAppSongs()
    {
        return SaveData.Instance.GetPrivateData().GetLocalData().GetValue(kXPMusicBuffMaxSongsName, xpBaseMusicBuffMaxSongs);
    }

    public float GetCurrentBeatnikMusicBuffTimePerSong()
    {
        // Stored in minutes and returned in seconds. For example, 0.5 becomes 30.
        return SaveData.Instance.GetPrivateData().GetLocalData().GetValue(kXPMusicBuffMinsPerSongName, xpBaseMusicBuffMinsPerSong) * 60;
    }

    float GetCurrentBeatnikMusicBuffRemainingTime()
    {
        // A finished timer counts as 0 seconds remaining.
        if (SaveData.Instance.GetPrivateData().GetLocalData().HasTimerFinished(kXPBuffTimerName)) {
            return 0;
        }

        return (float)SaveData.Instance.GetPrivateData().GetLocalData().GetCountdownTimer(kXPBuffTimerName);
    }

    /// <summary>
    /// Always 1 during the tutorial. Otherwise the music multiplier is scaled by the perma buff.
    /// For example, 1.5 with a perma buff amount of 2 gives 3.
    /// </summary>
    public float GetXPMultiplier()
    {
        if (IsInTutorial()) {
            return 1f;
        }

        bool permaBuff                                      = SaveData.Instance.GetPrivateData().GetLocalData().GetValue(kXPPermaBuffName, false);
        return GetMusicXPMultiplier() * (permaBuff ? xpPermaBuffAmount : 1f);
    }

    public float GetMusicXPMultiplier()
    {
        // Buffs add their bonuses rather than multiply. For example, music 1.5 and food 1.25 give
        // 1 + 0.5 + 0.25 = 1.75.
        float multiplier                                    = 1; 

        // The music bonus applies while music is crediting or while out-of-app song time remains.
        if (HasActiveMusicBuff() || GetCurrentBeatnikMusicBuffRemainingTime() > 0) {
            multiplier                                      += GetCurrentBeatnikMusicBuffMult() - 1f;
        }

        if (SaveData.Instance.GetPrivateData().GetLocalData().GetBuffTime(kXPFoodBuffTimerName) > 0f) {
            multiplier                                      += SaveData.Instance.GetPrivateData().GetLocalData().GetBuffVal(kXPFoodBuffTimerName, 1f) - 1f;
        }

        return multiplier;
    }

    public float GetXPBuffTime()
    {
        float tm                                            = GetCurrentBeatnikMusicBuffRemainingTime();
        // The result is the sum of the music countdown and the food buff time.
        float ftm                                           = SaveData.Instance.GetPrivateData().GetLocalData().GetBuffTime(kXPFoodBuffTimerName);

        return tm + ftm;
    }

    public bool HasActiveMusicBuff()
    {
        // Music counts only while it is playing and its credit is not suppressed.
        return MasterMusicPlayer.Instance.IsPlaying() && !MasterMusicPlayer.Instance.isCreditSuppressed;
    }

    public bool IsPopupActive()
    {
        return activePopup;
    }

    /// <summary>
    /// Rebuilds all tables from scratch by scanning every level from 0 through the cap. Entries are
    /// added in ascending level order.
    /// </summary>
    void DetermineUnlockLevels()
    {
        accessoryUnlockLevels                               = new Dictionary<string, int>();
        furnitureUnlockLevels                               = new Dictionary<string, int>();
        ingredientUnlockLevels                              = new Dictionary<string, int>();
        foodUnlockLevels                                    = new Dictionary<string, int>();
        recipeUnlockLevels                                  = new Dictionary<string, int>();
        buildingUnlockLevels                                = new Dictionary<string, int>();
        outfitUnlockLevels                                  = new Dictionary<string, int>();
        minigameUnlockLevels                                = new Dictionary<string, int>();
        evolutionLevels                                     = new List<EvolutionInfo>();

        for (int j = 0; j <= GetLevelCap(); ++j) {
            DataArray levelReward                           = GetLevelRewardArray(j);

            if (levelReward == null) {
                continue;
            }

            for (int i = 1; i < levelReward.GetNumNodes(); ++i) {
                //dataArray is like (unlock_ingredient ingredient_id) or
                //(beatnik_float appetite 1.5)
                DataArray dataArray                         = levelReward.GetArray(i);
                DataArray unlockArray                       = dataArray.GetArray(0);

                try {
                    string          reward                  = unlockArray.GetString(0);

                    if (reward == "unlock_furniture") {
                        furnitureUnlockLevels.Add(unlockArray.GetString(1), j);
                    } else if (reward == "unlock_accessory") {
                        accessoryUnlockLevels.Add(unlockArray.GetString(1), j);
                    } else if (reward == "unlock_ingredient") {
                        ingredientUnlockLevels.Add(unlockArray.GetString(1), j);
                    } else if (reward == "unlock_food") {
                        foodUnlockLevels.Add(unlockArray.GetString(1), j);
                    } else if (reward == "unlock_recipe") {
                        recipeUnlockLevels.Add(unlockArray.GetString(1), j);
                    } else if (reward == "unlock_building") {
                        buildingUnlockLevels.Add(unlockArray.GetString(1), j);
                    } else if (reward == "unlock_outfit") {
                        outfitUnlockLevels.Add(unlockArray.GetString(1), j);
                    } else if (reward == "evolve") {
                        // The stored integer is cast directly to a BeatnikParts value.
                        evolutionLevels.Add(new EvolutionInfo(j, (BeatnikParts)unlockArray.GetInt(1)));
                    } else if (reward == "unlock") {
                        // Plain "unlock" rewards are recorded only when their reward_type is
                        // kGame.
                        LevelRewardType type                = (LevelRewardType)dataArray.GetTaggedInt("reward_type");

                        if (type == LevelRewardType.kGame) {
                            minigameUnlockLevels.Add(unlockArray.GetString(1), j);
                        }
                    } else if (reward == "profile_float") {
                    }
                } catch {
                    // Dictionary.Add throws on a repeated id. The first, lowest level is kept and
                    // the scan continues.
                    BeatniksDebugMgr.LogError("Unable to add duplicate unlock reward " + unlockArray.GetString(1));
                }
            }
        }
    }

    public bool IsInTutorial()
    {
        // Defaults to true, so a save without this key counts as being in the tutorial.
        return SaveData.Instance.GetPrivateData().GetLocalData().GetValue(kXPTutorialName, true);
    }
}
