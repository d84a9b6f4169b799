/*
 * Presents the local player as a single MusicPlayer. Awake ensures the local player and a web API
 * component sit on the same GameObject. Playback calls go through currentPlayer, and the local
 * player's state and song-finished events are raised again here. Update polls the current song
 * every frame and, when it changes, raises OnCurrentSongChanged and may show a toast.
 * Backgrounding the app pauses playback and records whether to resume on return.
 */
using UnityEngine;

public class MasterMusicPlayer : MusicPlayer {
	public class CurrentSongChangedEventArgs : System.EventArgs
	{
		public Song song;
		
		public CurrentSongChangedEventArgs(Song song): base() 
		{
			this.song = song;
		}
	}

	public delegate void CurrentSongChangedHandler(MusicPlayer sender, CurrentSongChangedEventArgs e);
	public event CurrentSongChangedHandler OnCurrentSongChanged;

	public static MasterMusicPlayer Instance {
		get; private set;
	}

	/// <summary>
	/// Null until the first Play or Prepare; the forwarding calls treat null as nothing playing.
	/// </summary>
	private MusicPlayer currentPlayer;
	private LocalMusicPlayer localPlayer;
	public bool isCreditSuppressed = false;
	public bool isMusicPlayerOpen = false;
	private Song currentSong;

	/// <summary>
	/// Set when the app is backgrounded during playback, unless isCreditSuppressed is true.
	/// </summary>
	private bool resumeOnReturn = false;

	public MasterMusicPlayer(){
	}

	private void Awake()
	{
		if (Instance != null)
			BeatniksDebugMgr.LogWarning("MasterMusicPlayer singleton already set...", 0);
		Instance = this;
		
		localPlayer = gameObject.GetOrAddComponent<LocalMusicPlayer>();
		
		gameObject.GetOrAddComponent<RhapsodyWebAPI>(); // Initialize if not already
	}
	
	void Start()
	{
		SetPlaybackState(PlaybackState.kIdle);
		
		// Subscribed in Start, after the local player added in Awake exists.
		localPlayer.OnPlaybackStateChanged += player_OnPlaybackStateChanged;
		localPlayer.OnSongFinished += player_OnSongFinished;
	}
	
	private void Update()
	{
		// Reference comparison: replaying the same Song object raises nothing, but a new LocalSong
		// with equal metadata counts as a change.
		if (currentSong != GetCurrentSong())
		{
			currentSong = GetCurrentSong();
			if (OnCurrentSongChanged != null)
				OnCurrentSongChanged(this, new CurrentSongChangedEventArgs(currentSong));
			
			if (HUDMgr.Instance != null && !isCreditSuppressed && !isMusicPlayerOpen && currentSong != null)
			{
				if (SceneMgr.Instance.GetCurrentScene().allowMusicToasts)
				{
					// %0 and %1 in the localized template become the title and the artist.
					string text = TextDataMgr.Instance.GetString("toast_new_song");
					text = text.Replace("%0", currentSong.GetTitle());
					text = text.Replace("%1", currentSong.GetArtist());
					HUDMgr.Instance.CreateToast(text, ToastType.kMusic);
				}
			}
		}
	}
	
	void OnDestroy()
	{
		if (IsPlaying())
			Stop();
		
		if (Instance == this)
			Instance = null;
	}
	
	public override void Play(LocalPlaylist p)
	{
		// Stops first, so a request with an empty playlist still stops playback.
		Stop();

		if (p.GetNumSongs() == 0)
		{
			BeatniksDebugMgr.Log("Asked to play 0 song playlist", 0);
			return;
		}

		currentPlayer = localPlayer;
		localPlayer.Play(p);

		// Marks music as playing only once the has_created_beatnik save flag is true.
		if (SaveData.Instance && SaveData.Instance.GetPrivateData().GetLocalData().GetValue("has_created_beatnik", false))
		{
			SaveData.Instance.GetPrivateData().GetLocalData().SetValue("playing_music", true);
		}
	}

	public override void Stop()
	{
		if (currentPlayer) currentPlayer.Stop();
	}

	public override void Pause()
	{
		if (currentPlayer) currentPlayer.Pause();
	}

	public override void Resume()
	{
		if (currentPlayer) currentPlayer.Resume();
	}

	public override void Prepare(LocalSong s)
	{
		Stop();

		currentPlayer = localPlayer;
		localPlayer.Prepare(s);
	}

	public override void Seek(float seconds)
	{
		if (currentPlayer) currentPlayer.Seek(seconds);
	}

	public override Song GetCurrentSong()
	{
		if (currentPlayer == null) 
		{
			return null;
		}
		else
		{
			return currentPlayer.GetCurrentSong();
		}
	}
	
	public override float GetSongTime()
	{
		if (currentPlayer == null)
			return 0.0f;
		else
			return currentPlayer.GetSongTime();
	}

	public override float GetSongDuration()
	{
		if (currentPlayer == null)
			return 0.0f;
		else
			return currentPlayer.GetSongDuration();
	}

	void player_OnPlaybackStateChanged (MusicPlayer sender, PlaybackStateEventArgs e)
	{
		// State changes from any player other than the current one are ignored.
		if (sender == currentPlayer)
			SetPlaybackState(e.playbackState);
	}

	void player_OnSongFinished (MusicPlayer sender, SongFinishedEventArgs e)
	{
		SongFinished(e.song);
	}

	public override int GetCurrentPlaylistIdx()
	{
		if (!currentPlayer) return -1;
		return currentPlayer.GetCurrentPlaylistIdx();
	}
	
	public override Playlist GetCurrentPlaylist()
	{
		if (!currentPlayer) return null;
		return currentPlayer.GetCurrentPlaylist();
	}
	
	public override float GetTimePlayedOutOfApp()
	{
		// Always asks the local player, even when no player is current.
		return localPlayer.GetTimePlayedOutOfApp();
	}

	public override void NextSong()
	{
		if (currentPlayer) currentPlayer.NextSong();
	}
	
	public override void PreviousSong()
	{
		if (currentPlayer) currentPlayer.PreviousSong();
	}

	private void OnApplicationPause(bool isPaused)
	{
		if (isPaused)
		{
			// IsPlaying also counts preparing and prepared states.
			if (Instance.IsPlaying())
			{
				Pause();
				resumeOnReturn = !isCreditSuppressed;
			}
			else
			{
				resumeOnReturn = false;
			}
		}
		else
		{
			// Pause only takes effect from kPlaying, so this also checks that the state is still
			// kPaused.
			if (resumeOnReturn && Instance.GetPlaybackState() == PlaybackState.kPaused)
			{
				Resume();
			}
		}
	}
}
