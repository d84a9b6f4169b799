/*
 * Decides which lines a character asks its conversation component to say, reacting to startup,
 * elapsed time, scene changes, music events and the brain's needs. This class only picks tokens,
 * priorities and categories; every request goes through BeatnikConversation.WantToSpeak, whose
 * gating decides which request stays pending. Finished lines come back through OnTokenSpoken and
 * are recorded in the brain, which lets one-time lines such as the first song, moving in, holidays
 * and friendship milestones be skipped later. Update runs a 240-second chatter timer. Until a
 * starting-category line has been spoken it retries the starting line, and afterwards it picks
 * among mood, need and generic lines. Line variants are counted by probing text data for the root,
 * the index and the personality suffix.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BeatnikConversationTriggers : MonoBehaviour
{
    private BeatnikConversation conversation;
    private BeatnikBrain brain;
    private Beatnik beatnik;

    /// <summary>
    /// Set only when a kStarting line finishes; until then each chatter tick retries
    /// SayStartingLine.
    /// </summary>
    private bool hasSaidStartingLine = false;

    /// <summary>
    /// Starts at the 240 second limit, so the first Update exceeds it and tries a line at once if
    /// nothing is pending.
    /// </summary>
    private float timeSinceSpoken = 240.0f;

    protected void Start()
    {
        conversation = Utl.GetOrAddComponent<BeatnikConversation>(gameObject);
        brain = Utl.GetOrAddComponent<BeatnikBrain>(gameObject);
        beatnik = Utl.GetOrAddComponent<Beatnik>(gameObject);

        conversation.OnTokenSpoken += new BeatnikConversation.SpeechHandler(conversation_OnTokenSpoken);

        if (MasterMusicPlayer.Instance)
        {
            MasterMusicPlayer.Instance.OnCurrentSongChanged += new MasterMusicPlayer.CurrentSongChangedHandler(Instance_OnCurrentSongChanged);
            MasterMusicPlayer.Instance.OnPlaybackStateChanged += new MusicPlayer.PlaybackStateHandler(Instance_OnPlaybackStateChanged);
        }

        if (SceneMgr.Instance)
        {
            SceneMgr.Instance.OnSceneSwitched += new DefaultHandler(Instance_OnSceneSwitched);
            Instance_OnSceneSwitched(null, null);
        }

        if(TimeMgr.Instance)
        {
            TimeMgr.Instance.OnTimeElapsed += Instance_OnTimeElapsed;
        }

        // Disabling this component stops Update only; the event handlers below still run, which is
        // why each one checks isAbleToSpeak itself.
        if (conversation.isAbleToSpeak)
        {
            SayStartingLine();
        }
        else
        {
            enabled = false;
        }
    }

    private void Instance_OnTimeElapsed(object sender, long secondsElapsed)
    {
        if (conversation.isAbleToSpeak)
        {
            SayAbsenceLine(secondsElapsed);
        }
    }

    private void SayStartingLine()
    {
        // Without save data nothing is requested at all, including the friendship, time-of-day and
        // absence lines.
        if (!SaveData.Instance)
        {
            return;
        }

        DateTime now = DateTime.Now;       

        // On each listed calendar day, the greeting is requested once at priority 25 if its token
        // hasn't been spoken yet. The holiday game event is reported on every startup attempt that
        // day, whether or not the greeting is requested.
        if (now.Month == 1 && now.Day == 1)
        {
            //greet on holiday
            if (!brain.HasSpokenToken("holiday_newyearsday"))
            {
                conversation.WantToSpeak("holiday_newyearsday", 25, BeatnikConversation.ConversationType.kStarting);
            }

            if (EventMgr.Instance)
            {
                EventMgr.Instance.ReportGameEvent("played_on_holiday");
            }
        }
        else if (now.Month == 2 && now.Day == 14)
        {
            //greet on holiday
            if (!brain.HasSpokenToken("holiday_valentines"))
            {
                conversation.WantToSpeak("holiday_valentines", 25, BeatnikConversation.ConversationType.kStarting);
            }

            if (EventMgr.Instance)
            {
                EventMgr.Instance.ReportGameEvent("played_on_holiday");
            }
        }
        else if (now.Month == 7 && now.Day == 4)
        {
            //greet on holiday
            if (!brain.HasSpokenToken("holiday_fourthjuly"))
            {
                conversation.WantToSpeak("holiday_fourthjuly", 25, BeatnikConversation.ConversationType.kStarting);
            }

            if (EventMgr.Instance)
            {
                EventMgr.Instance.ReportGameEvent("played_on_holiday");
            }
        }
        else if (now.Month == 10 && now.Day == 31)
        {
            //greet on holiday
            if (!brain.HasSpokenToken("holiday_halloween"))
            {
                conversation.WantToSpeak("holiday_halloween", 25, BeatnikConversation.ConversationType.kStarting);
            }

            if (EventMgr.Instance)
            {
                EventMgr.Instance.ReportGameEvent("played_on_holiday");
            }
        }
        else if (now.Month == 12 && now.Day == 25)
        {
            //greet on holiday
            if (!brain.HasSpokenToken("holiday_christmas"))
            {
                conversation.WantToSpeak("holiday_christmas", 25, BeatnikConversation.ConversationType.kStarting);
            }

            if (EventMgr.Instance)
            {
                EventMgr.Instance.ReportGameEvent("played_on_holiday");
            }
        }
        else if (now.Month == 12 && now.Day == 31)
        {
            //greet on holiday
            if (!brain.HasSpokenToken("holiday_newyearseve"))
            {
                conversation.WantToSpeak("holiday_newyearseve", 25, BeatnikConversation.ConversationType.kStarting);
            }

            if (EventMgr.Instance)
            {
                EventMgr.Instance.ReportGameEvent("played_on_holiday");
            }
        }
        else
        {
            //let the beatnik say the holiday line later
            conversation.ForgetLine("holiday_newyearsday");
            conversation.ForgetLine("holiday_valentines");
            conversation.ForgetLine("holiday_fourthjuly");
            conversation.ForgetLine("holiday_halloween");
            conversation.ForgetLine("holiday_christmas");
            conversation.ForgetLine("holiday_newyearseve");
        }

        // Counts whole days since creation by dividing by 86400 seconds per day; for example,
        // 200000 seconds is 2 days. Without TimeMgr the count is 0, so no milestone qualifies.
        long secondsSince = TimeMgr.Instance ? TimeMgr.Instance.GetUtcSeconds() - beatnik.GetPrivateData().GetCreationTime() : 0L;
        int days = (int)(secondsSince / 86400L);

        // The entry at index i is the milestone day for token growing_friendship_(i+1).
        int[] daysToCheck = new[] { 1, 2, 3, 4, 5, 6, 7, 10, 15, 20, 30, 40, 50, 60, 70, 80, 90, 100, 110, 120, 130 };
        // Requests only the first unspoken milestone already reached and stops at the first
        // milestone not yet reached. For example, with days = 12 and tokens 1 to 6 spoken, index 6
        // (day 7) requests growing_friendship_7. If that token were spoken too, index 7 (day 10)
        // would request _8, and day 15 would end the loop.
        for (int i = 0; i < daysToCheck.Length; ++i)
        {
            if (days >= daysToCheck[i])
            {
                string token = "growing_friendship_" + (i + 1);
                if (!brain.HasSpokenToken(token))
                {
                    conversation.WantToSpeak(token, 10, BeatnikConversation.ConversationType.kStarting);
                    break;
                }
            }
            else
            {
                break;
            }
        }

        // Each time window requests its line the first time and afterwards with a 10% chance.
        // These share priority 10 with the milestone line, and an equal priority replaces what is
        // pending, so a time line overrides a milestone but not a priority 25 holiday greeting.
        if (now.Hour >= 5 && now.Hour < 7)
        {
            if (brain.HasSpokenToken("time_day_early_morning"))
            {
                //rarely
                if (UnityEngine.Random.Range(0.0f, 1.0f) < 0.1f)
                {
                    //early morning
                    conversation.WantToSpeak("time_day_early_morning", 10, BeatnikConversation.ConversationType.kStarting);
                }
            }
            else
            {
                //early morning
                conversation.WantToSpeak("time_day_early_morning", 10, BeatnikConversation.ConversationType.kStarting);
            }
        }
        else if ((now.Hour == 11 && now.Minute >= 30) || now.Hour == 12 || (now.Hour == 13 && now.Minute < 30))
        {
            if (brain.HasSpokenToken("time_day_lunch"))
            {
                //rarely
                if (UnityEngine.Random.Range(0.0f, 1.0f) < 0.1f)
                {
                    //lunch time
                    conversation.WantToSpeak("time_day_lunch", 10, BeatnikConversation.ConversationType.kStarting);
                }
            }
            else
            {
                //lunch time
                conversation.WantToSpeak("time_day_lunch", 10, BeatnikConversation.ConversationType.kStarting);
            }
        }
        else if (now.Hour >= 0 && now.Hour < 4)
        {
            if (brain.HasSpokenToken("time_day_late_night"))
            {
                //rarely
                if (UnityEngine.Random.Range(0.0f, 1.0f) < 0.1f)
                {
                    //late night
                    conversation.WantToSpeak("time_day_late_night", 10, BeatnikConversation.ConversationType.kStarting);
                }
            }
            else
            {
                conversation.WantToSpeak("time_day_late_night", 10, BeatnikConversation.ConversationType.kStarting);
            }
        }

        if(TimeMgr.Instance)
        {
            // Also checks for a long absence at startup, using the time elapsed while away.
            SayAbsenceLine(TimeMgr.Instance.timeElapsedWhileAway);
        }
    }

    private void SayAbsenceLine(long secondsAway)
    {
        // Truncates to whole hours; for example, 30000 seconds is 8 hours, which is enough to
        // request a welcome-back line at priority 15.
        int hoursAway = (int)(secondsAway / 3600);

        if (hoursAway >= 8)
        {
            SayRandomIndexToken("welcome_back_", 15, BeatnikConversation.ConversationType.kStarting);
        }
    }

    private void Update()
    {
        timeSinceSpoken += Time.deltaTime; 

        //determine if the beatnik should start his conversation off with an introductory line
        //add a delay after the first line has been said
        if (timeSinceSpoken > 240 && !conversation.HasSomethingToSay())
        {
            if (!hasSaidStartingLine)
            {
                SayStartingLine();
            }
            else
            {                
                // The candidates are at most one of happy or bored, at most one hunger line, at
                // most one dirt line, and always the generic line. For example, happiness 0.95,
                // fullness 0.3 and cleanliness 0.5 give happy, some-hungry and generic, and
                // Utl.PickOne chooses the one to invoke.
                List<Action> lines = new List<Action>();

                //trigger other extra lines here
                if (brain.GetHappiness() > 0.90f)
                {
                    lines.Add(SayHappyLine);
                }

                else if (brain.GetHappiness() < 0.10f)
                {
                    lines.Add(SayBoredLine);
                }

                if (brain.GetFullness() < 0.10f)
                {
                    lines.Add(SayMaxHungryLine);
                }

                else if (brain.GetFullness() < 0.40f)
                {
                    lines.Add(SaySomeHungryLine);
                }

                if (brain.GetCleanliness() < 0.10f)
                {
                    lines.Add(SayMaxDirtyLine);
                }

                else if (brain.GetCleanliness() < 0.25f)
                {
                    lines.Add(SaySomeDirtyLine);
                }

                lines.Add(SayGenericLine);

                Utl.PickOne(lines.ToArray()).Invoke();
            }

            timeSinceSpoken = 0.0f;

        }

    }

    protected void OnDestroy()
    {
        if (conversation != null)
        {
            // Unsubscribes every handler added in Start so the singletons don't keep calling a
            // destroyed component.
            conversation.OnTokenSpoken -= conversation_OnTokenSpoken;
        }

        if (MasterMusicPlayer.Instance != null)
        {
            MasterMusicPlayer.Instance.OnCurrentSongChanged -= Instance_OnCurrentSongChanged;
            MasterMusicPlayer.Instance.OnPlaybackStateChanged -= Instance_OnPlaybackStateChanged;
        }

        if (SceneMgr.Instance != null)
        {
            SceneMgr.Instance.OnSceneSwitched -= Instance_OnSceneSwitched;
        }

        if(TimeMgr.Instance)
        {
            TimeMgr.Instance.OnTimeElapsed -= Instance_OnTimeElapsed;
        }
    }

    #region event callbacks

    private void Instance_OnSceneSwitched(object sender, EventArgs e)
    {
        if (conversation.isAbleToSpeak)
        {
            //determine if the conversation contains items to say in the new scene
            if (SceneMgr.Instance.currentSceneType == "apartment" && !brain.HasSpokenToken("just_moved_in"))
            {
                SayMovedInLine();
            }

            // Bathroom lines are possible only after clean_request has been spoken, with a 25%
            // chance per entry, at priority 50.
            if (SceneMgr.Instance.currentSceneType == "bathroom" && brain.HasSpokenToken("clean_request"))
            {
                //rarely
                if (UnityEngine.Random.Range(0.0f, 1.0f) < 0.25f)
                {
                    SayBathroomLine();
                }
            }
            //nuke the model if we're not in the bathroom anymore and we have a bathroom line ready
            else if (SceneMgr.Instance.currentSceneType != "bathroom" && conversation.HasSomethingToSay() && conversation.GetConversationType() == BeatnikConversation.ConversationType.kBathroom)
            {
                conversation.Cancel();
            }
        }
    }

    private void Instance_OnCurrentSongChanged(MusicPlayer sender, MasterMusicPlayer.CurrentSongChangedEventArgs e)
    {
        if (conversation.isAbleToSpeak)
        {
            // Songs whose credit is suppressed get no reaction at all.
            if (MasterMusicPlayer.Instance.isCreditSuppressed)
            {
                return;
            }

            Song song = e.song;

            if (song == null)
            {
                return;
            }

            // The first-song reaction takes precedence, and no other music line is requested on
            // that change.
            if (!brain.HasSpokenToken("react_to_first_song"))
            {
                SayFirstSongLine();
                return;
            }

            //always cancel the line about the current song
            if (conversation.GetConversationType() == BeatnikConversation.ConversationType.kMusic)
            {
                // Drops a pending music line so it can't refer to the previous song; Cancel does
                // nothing if that line is already on screen.
                conversation.Cancel();
            }

            string genreBucket = song.GetGenreBucket();
            bool isUndefinedGenre = genreBucket == GenreDataMgr.kUndefined;

            // For a defined genre already reacted to: rand < 0.25 gives a genre line, 0.25 to 0.55
            // a generic song line (30%), and the remaining 45% gives nothing. For an undefined
            // genre, rand < 0.55 gives a generic line.
            if (!isUndefinedGenre && !HasSaidAnyGenreLine(genreBucket))
            {
                //100% chance to say anything the first time a user plays a genre
                SayGenreLine(genreBucket);
            }
            else
            {
                float rand = UnityEngine.Random.value;
                if (rand < 0.25f && !isUndefinedGenre)
                {
                    SayGenreLine(genreBucket);
                }
                else if (rand < 0.55f)
                {
                    SayGenericSongLine();
                }
            }
        }
    }

    private void Instance_OnPlaybackStateChanged(object sender, MusicPlayer.PlaybackStateEventArgs args)
    {
        //no playback means not chatting
        if (args.playbackState == PlaybackState.kPaused || args.playbackState == PlaybackState.kFinished)
        {
            // Pausing or finishing drops a pending music line.
            if (conversation.GetConversationType() == BeatnikConversation.ConversationType.kMusic)
            {
                conversation.Cancel();
            }
        }

        if (args.playbackState == PlaybackState.kPlaying && args.previousState == PlaybackState.kPaused)
        {
            // Resuming from pause replays the song-change reaction for the current song, since the
            // pause cancelled any music line.
            Instance_OnCurrentSongChanged(null, new MasterMusicPlayer.CurrentSongChangedEventArgs(MasterMusicPlayer.Instance.GetCurrentSong()));
        }
    }


    private void conversation_OnTokenSpoken(object sender, BeatnikConversation.SpeechArgs args)
    {
        // Records the token so one-time checks see it. Resetting the timer makes chatter wait
        // another 240 seconds after any finished line.
        brain.AddSpokenToken(args.token);

        //reset the chatter timer
        timeSinceSpoken = 0.0f;

        // Holiday, friendship, time-of-day and welcome-back requests all use kStarting, so
        // finishing any of them ends the starting-line retries.
        if (args.type == global::BeatnikConversation.ConversationType.kStarting)
        {
            hasSaidStartingLine = true;
        }
    }

    #endregion

    #region say lines

    public void SayBornLine()
    {
        // Priority 50 with the analytics flag set, so showing it posts a started-conversation
        // event.
        conversation.WantToSpeak(GetRandomIndexedToken("born_initial_react_"), 50, BeatnikConversation.ConversationType.kUndefined, false, true);
    }

    void SayFirstSongLine()
    {
        conversation.WantToSpeak("react_to_first_song", 0, BeatnikConversation.ConversationType.kUndefined);
    }

    void SayNamedLine()
    {
        conversation.WantToSpeak("react_to_name", 0, BeatnikConversation.ConversationType.kUndefined);
    }

    void SayMovedInLine()
    {
        conversation.WantToSpeak("just_moved_in", 0, BeatnikConversation.ConversationType.kUndefined);
    }

    bool HasSaidAnyGenreLine(string genre)
    {
        // A genre counts as reacted to once its first variant has been spoken.
        return brain.HasSpokenToken(genre + "_react_" + (1));
    }

    void SayGenreLine(string genre)
    {
        string token = genre + "_react_";
        int index = 1;
        // Probes the personality-suffixed text keys but requests unsuffixed tokens, because
        // DoSpeak adds the suffix. The first unspoken variant is requested as a music line.
        while (TextDataMgr.Instance.HasString(token + index + GetPersonalitySuffix()))
        {
            if (!brain.HasSpokenToken(token + index))
            {
                conversation.WantToSpeak(token + index, 0, BeatnikConversation.ConversationType.kMusic);
                return;
            }
            index++;
        }

        // Reached when every variant has been spoken; with three variants, index ends at 4 and
        // Range(1, 3) gives 1 or 2. With no variants, nothing is requested.
        if (index - 1 > 0)
        {
            int randomLine = UnityEngine.Random.Range(1, index - 1);
            conversation.WantToSpeak(token + randomLine, 0, BeatnikConversation.ConversationType.kUndefined);
        }
    }

    void SayGenericSongLine()
    {
        conversation.WantToSpeak(GetRandomIndexedToken("song_chat_react_"), 0, BeatnikConversation.ConversationType.kMusic);
    }

    void SayBoredLine()
    {
        conversation.WantToSpeak(GetRandomIndexedToken("max_bored_"), 0, BeatnikConversation.ConversationType.kUndefined);
    }

    void SayHappyLine()
    {
        conversation.WantToSpeak(GetRandomIndexedToken("max_happy_"), 0, BeatnikConversation.ConversationType.kUndefined);
    }

    void SayMaxDirtyLine()
    {
        conversation.WantToSpeak(GetRandomIndexedToken("max_dirty_"), 0, BeatnikConversation.ConversationType.kUndefined);
    }

    void SaySomeDirtyLine()
    {
        conversation.WantToSpeak(GetRandomIndexedToken("some_dirty_"), 0, BeatnikConversation.ConversationType.kUndefined);
    }

    void SayMaxHungryLine()
    {
        conversation.WantToSpeak(GetRandomIndexedToken("max_hungry_"), 0, BeatnikConversation.ConversationType.kUndefined);
    }

    void SaySomeHungryLine()
    {
        conversation.WantToSpeak(GetRandomIndexedToken("some_hungry_"), 0, BeatnikConversation.ConversationType.kUndefined);
    }

    void SayBathroomLine()
    {
        conversation.WantToSpeak(GetRandomIndexedToken("tub_react_"), 50, BeatnikConversation.ConversationType.kBathroom);
    }

    void SayGenericLine()
    {
        if (SaveData.Instance == null)
        {
            return;
        }

        // Builds cumulative bounds, where each unlocked group adds its variant count and a locked
        // group adds 0, then picks from [0, total). For example, with A holding 3 variants, every
        // other group locked and 5 generic variants, the total is 8. A roll of 5 falls past numF =
        // 3 and gives gen_chat_react_3.
        int numA = SaveData.Instance.GetPrivateData().GetLocalData().HasUnlocked("scene_whatthatsong") ? GetNumIndexedTokens("wanna_play_mini_A_") : 0;
        int numB = numA + (SaveData.Instance.GetPrivateData().GetLocalData().HasUnlocked("scene_highfiveparty") ? GetNumIndexedTokens("wanna_play_mini_B_") : 0);
        int numC = numB + (SaveData.Instance.GetPrivateData().GetLocalData().HasUnlocked("scene_wheelofstuff") ? GetNumIndexedTokens("wanna_play_mini_C_") : 0);
        int numD = numC + (SaveData.Instance.GetPrivateData().GetLocalData().HasUnlocked("scene_omg") ? GetNumIndexedTokens("wanna_play_mini_D_") : 0);
        int numE = numD + (SaveData.Instance.GetPrivateData().GetLocalData().HasUnlocked("scene_bounce") ? GetNumIndexedTokens("wanna_play_mini_E_") : 0);
        // Mining lines count only when the mine is unlocked and mining hasn't already happened
        // today.
        int numF = numE + ((SaveData.Instance.GetPrivateData().GetLocalData().HasUnlocked("city_mine") && !MiningMgr.Instance.HasMinedToday()) ? GetNumIndexedTokens("wanna_mine_") : 0);

        int numChatTokens = numF + (GetNumIndexedTokens("gen_chat_react_"));
        int randomLine = UnityEngine.Random.Range(0, numChatTokens);
        if (randomLine < numA)
        {
            conversation.WantToSpeak("wanna_play_mini_A_" + (randomLine + 1), 0);
        }
        else if (randomLine < numB)
        {
            conversation.WantToSpeak("wanna_play_mini_B_" + (randomLine - numA + 1), 0);
        }
        else if (randomLine < numC)
        {
            conversation.WantToSpeak("wanna_play_mini_C_" + (randomLine - numB + 1), 0);
        }
        else if (randomLine < numD)
        {
            conversation.WantToSpeak("wanna_play_mini_D_" + (randomLine - numC + 1), 0);
        }
        else if (randomLine < numE)
        {
            conversation.WantToSpeak("wanna_play_mini_E_" + (randomLine - numD + 1), 0);
        }
        else if (randomLine < numF)
        {
            conversation.WantToSpeak("wanna_mine_" + (randomLine - numE + 1), 0);
        }
        else
        {
            conversation.WantToSpeak("gen_chat_react_" + (randomLine - numF + 1), 0);
        }
    }

    int GetNumIndexedTokens(string root)
    {
        int index = 1;
        // Counts consecutive variants from 1 until a key is missing, so a gap ends the count; if
        // _1 and _2 exist but _3 doesn't, the result is 2.
        while (TextDataMgr.Instance.HasString(root + index + GetPersonalitySuffix()))
        {
            index++;
        }
        return index - 1;
    }

    string GetRandomIndexedToken(string root)
    {
        int index = GetNumIndexedTokens(root);
        // The integer range excludes its maximum, so this picks an index from 1 to the variant
        // count.
        int randomLine = UnityEngine.Random.Range(1, index+1);
        return root + randomLine;
    }

    string GetPersonalitySuffix()
    {
        // Without a brain, unsuffixed keys are probed.
        if (brain != null)
        {
            return "_" + brain.GetPersonality();
        }
        return string.Empty;
    }

    public void SayRandomIndexToken(string root, int priority = 0, BeatnikConversation.ConversationType type = BeatnikConversation.ConversationType.kUndefined)
    {
        if (conversation != null)
        {
            // Public entry point used for the welcome-back line; it does nothing before Start has
            // found the conversation.
            conversation.WantToSpeak(GetRandomIndexedToken(root), priority, type);
        }
    }
    #endregion

}
