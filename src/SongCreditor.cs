/*
 * Turns finished songs into credit: it hears MasterMusicPlayer's song-finished event, raises
 * OnCreditSong and bumps play counters in local save data. On resume it also publishes, through
 * OnCreditMusicTime, the music time the player reports for the background period. Start subscribes
 * without a null check, so MasterMusicPlayer.Instance must exist by then.
 */
using UnityEngine;

public class SongCreditor : MonoBehaviour
{
    /// <summary>
    /// Seconds of music played while paused, never negative; reset to zero when the app pauses.
    /// </summary>
    public float musicTimeWhileAway = 0;
    public bool hasSetMusicTimeWhileAway = false;

    public delegate void SongCreditHandler(object sender, SongCreditEventArgs e);
    public event SongCreditHandler OnCreditSong;

    public delegate void TimeElapsedHandler(object sender, float secondsElapsed);
    public event TimeElapsedHandler OnCreditMusicTime;

    public class SongCreditEventArgs : System.EventArgs
    {
        public Song song;
        public SongSource source;

        public SongCreditEventArgs(Song song, SongSource source)
        {
            this.song = song;
            this.source = source;
        }
    }
    
    public static SongCreditor Instance
    {
        get; private set;
    }

	void Awake()
    {
        // The last instance to wake becomes the shared Instance.
        Instance = this;
    }

	void OnDestroy()
	{
        if (MasterMusicPlayer.Instance)
        {
            MasterMusicPlayer.Instance.OnSongFinished -= Instance_OnSongFinished;
        }

        // Clears the static only if another instance has not replaced it.
        if (Instance == this)
        {
            Instance = null;
        }
	}

    void Start()
    {
        MasterMusicPlayer.Instance.OnSongFinished += Instance_OnSongFinished;

        SetTimeElapsedWhileAway(0.0f);
    }
    
    void Instance_OnSongFinished(MusicPlayer sender, MusicPlayer.SongFinishedEventArgs e)
    {
        SongSource crediteeSource = SongSource.kInAppLocal;
        
        // Suppression skips the credit and its event, but the in-app counter below still
        // increments.
        if (!MasterMusicPlayer.Instance.isCreditSuppressed)
        {            
            CreditWithSong(e.song, crediteeSource);
        }

        // Save the in-app plays in local user data
        if (SaveData.Instance.hasLoaded)
        {
            LocalSerializedData localUserData = SaveData.Instance.GetPrivateData().GetLocalData();
            localUserData.ModifyValue("in_app_songs_finished", 1);
        }
    }

    public void CreditWithSong(Song s, SongSource source)
    {
        BeatniksDebugMgr.Log("Crediting player with song " + ((s == null) ? ("null") : (s.GetTitle())), 0);
 
        // Send a song credit event to anyone that cares
        if (OnCreditSong != null)
        {
            OnCreditSong(this, new SongCreditEventArgs(s, source));
        }

        // songs_finished rises once per credit whatever the source, but only after save data has
        // loaded; the event above fires either way.
        if (SaveData.Instance.hasLoaded)
        {
            LocalSerializedData localUserData = SaveData.Instance.GetPrivateData().GetLocalData();
            localUserData.ModifyValue("songs_finished", 1);
        }

        // Save another separate variable if the play was facebook or
        // external app.
        if (source == SongSource.kOutOfAppFacebook || source == SongSource.kOutOfAppLocal)
        {
            // Save the Out-of-app plays in local user data
            LocalSerializedData localUserData = SaveData.Instance.GetPrivateData().GetLocalData();
            // Out-of-app credits also add to this counter, so they count in both totals.
            localUserData.ModifyValue("out_of_app_songs_finished", 1);
        }
    }

    private void SetTimeElapsedWhileAway(float seconds)
    {
        hasSetMusicTimeWhileAway = true;

        musicTimeWhileAway = seconds;

        // Clamps negatives: a reading of -3 seconds is stored and reported as 0.
        if (musicTimeWhileAway <= 0)
        {
            musicTimeWhileAway = 0;
        }

        if (OnCreditMusicTime != null)
        {
            OnCreditMusicTime(this, musicTimeWhileAway);
        }
    }

    private void OnApplicationPause(bool isPaused)
    {
        // Resuming reads the player's out-of-app time; pausing clears it and the flag until the
        // next resume.
        if (isPaused == false)
        {
            // Get the time elapsed for the current track since the app paused...
            float timePlayedOutOfApp = MasterMusicPlayer.Instance.GetTimePlayedOutOfApp();
            
            SetTimeElapsedWhileAway(timePlayedOutOfApp);
        }
        else
        {
            musicTimeWhileAway = 0;
            hasSetMusicTimeWhileAway = false;
        }
    }
}
