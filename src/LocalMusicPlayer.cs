/*
 * Builds a song library from the Android media store, read through a Java plugin, plus bundled
 * songs listed in the "songs" data file, and drives playback through the plugin's player object.
 * Start gets the Java library and player from the activity's static context. The bundled list is
 * imported once game data and downloaded assets are both ready, then merged with device songs by
 * PopulateSongList, which also reads device playlists; ExtractArtistsAndAlbums then derives sorted
 * artist, album and year lists. Playback methods call the Java player and set the base class
 * state, and the plugin reports progress back through the On...Msg methods. The song count is
 * saved only once the song list exists and all three data sources are ready.
 */
using UnityEngine;
using System.Collections.Generic;

public class LocalMusicPlayer : MusicPlayer
{
	/// <summary>
	/// Metadata for one bundled song. path is relative to the Songs folder under
	/// Application.persistentDataPath, where PopulateSongList joins them.
	/// </summary>
	protected class BuiltInSongInfo
	{
		public string path;
		
		public string title = string.Empty;
		public string artist = string.Empty;
		public string album = string.Empty;
		public string genre = string.Empty;
		
		/// <summary>
		/// These defaults only matter for instances built outside ImportBuiltInSongs, which assigns
		/// every field and uses 1960 and 0 seconds when a tag is missing.
		/// </summary>
		public int year = 1960;
		public float duration = 180.0f;
	}
	
	/// <summary>
	/// Device songs first, in cursor order, then bundled songs. Null until PopulateSongList runs.
	/// </summary>
	public LocalSong[] songList;
	/// <summary>
	/// artistList, albumList and yearList are sorted, de-duplicated values taken from songList by
	/// ExtractArtistsAndAlbums.
	/// </summary>
	public string[] artistList;
	public string[] albumList;
	public int[] yearList;
	public LocalPlaylist[] playlists;
	
	/// <summary>
	/// Null until an import finds the songs data array. PopulateSongList walks it with no null
	/// check, so it only runs once this is set.
	/// </summary>
	protected BuiltInSongInfo[] builtInSongs;
	
	private static LocalMusicPlayer _instance;
	/// <summary>
	/// The last instance to wake wins; OnDestroy clears it only if it still points here.
	/// </summary>
	public static LocalMusicPlayer Instance { get { return _instance; } private set { _instance = value; } }
	
	public event DefaultHandler OnSongListPopulated;
	
	/// <summary>
	/// Assigned in Start; every playback call dereferences javaMusicPlayer, so playback calls made
	/// before Start throw.
	/// </summary>
	private AndroidJavaObject javaActivity;
	private AndroidJavaObject javaMusicLibrary;
	private AndroidJavaObject javaMusicPlayer;
	
	/// <summary>
	/// The index is advanced locally on song-completion messages and re-read from Java after next
	/// or previous.
	/// </summary>
	private LocalPlaylist currentPlaylist;
	private int playlistIdx;
	
	/// <summary>
	/// Set at the end of Start. An import that finishes earlier leaves building the song list to
	/// Start itself.
	/// </summary>
	private bool started = false;
	
	#region MonoBehaviour Methods
	private void Awake()
	{
		if (_instance != null)
			BeatniksDebugMgr.LogWarning("LocalMusicPlayer singleton already set...", 0);
		Instance = this;
	}
	
	/// <summary>
	/// Subscribes before the first readiness check so an import that becomes ready later still
	/// happens; OnDestroy unsubscribes all three.
	/// </summary>
	private void CoreStart()
	{
		DataMgr.Instance.OnDataUpdated += Instance_OnDataUpdated;
		OTAAssetMgr.Instance.OnLoadComplete += Instance_OnLoadComplete;
		SaveData.Instance.OnDataLoaded += Instance_OnDataLoaded;
		
		ImportBuiltInSongsIfReady();
	}
	
	private void OnDestroy()
	{
		if(DataMgr.Instance != null)
			DataMgr.Instance.OnDataUpdated -= Instance_OnDataUpdated;
		if(OTAAssetMgr.Instance != null)
			OTAAssetMgr.Instance.OnLoadComplete -= Instance_OnLoadComplete;
		if(SaveData.Instance != null)
			SaveData.Instance.OnDataLoaded -= Instance_OnDataLoaded;
		
		if (Instance == this)
			Instance = null;
	}
	
	private void Instance_OnDataUpdated(object sender, System.EventArgs e)
	{
		ImportBuiltInSongsIfReady();
	}
	
	private void Instance_OnLoadComplete(object sender, System.EventArgs e)
	{
		ImportBuiltInSongsIfReady();
	}
	
	/// <summary>
	/// Bundled entries are filtered by loaded assets, so both managers must be done. Either event
	/// may arrive first, so each handler re-checks both.
	/// </summary>
	private void ImportBuiltInSongsIfReady()
	{
		if (DataMgr.Instance.hasFinalized && OTAAssetMgr.Instance.IsDone())
			ImportBuiltInSongs();
	}
	
	private void ImportBuiltInSongs()
	{
		// Cleared first so that a missing songs array leaves no stale list.
		builtInSongs = null;
		
		DataArray songsData = DataMgr.Instance.GetFileArray("songs");
		if (songsData != null)
		{
			List<BuiltInSongInfo> songs = new List<BuiltInSongInfo>();
			for (int idx = 0; idx < songsData.GetNumNodes(); ++idx)
			{
				DataArray song = songsData.GetArray(idx);
				
				// Entries tagged hidden with a nonzero value are skipped.
				if (song.GetTaggedDataNode("hide_from_song_list") != null && System.Convert.ToBoolean(song.GetTaggedInt("hide_from_song_list")))
					continue;
				
				// Element 0 of each entry identifies the song asset; entries whose asset has not
				// loaded are skipped.
				if (!OTAAssetMgr.Instance.HasLoadedSong(song.GetString(0)))
					continue;
				
				BuiltInSongInfo info = new BuiltInSongInfo();
				info.path = song.GetTaggedDataNode("path") != null ? song.GetTaggedString("path") : string.Empty;
				info.title = song.GetTaggedDataNode("title") != null ? song.GetTaggedString("title") : string.Empty;
				info.artist = song.GetTaggedDataNode("artist") != null ? song.GetTaggedString("artist") : string.Empty;
				info.album = song.GetTaggedDataNode("album") != null ? song.GetTaggedString("album") : string.Empty;
				info.genre = song.GetTaggedDataNode("genre") != null ? song.GetTaggedString("genre") : string.Empty;
				info.year = song.GetTaggedDataNode("year") != null ? song.GetTaggedInt("year") : 1960;
				// A missing duration becomes 0 seconds, not the class default of 180.
				info.duration = song.GetTaggedDataNode("duration") != null ? song.GetTaggedFloat("duration") : 0.0f;
				// Entries without a path are dropped, since the path locates the audio file.
				if (info.path.Length > 0)
					songs.Add(info);
			}
			
			builtInSongs = songs.ToArray();
			// Rebuilds songList only if Start has already run; otherwise Start builds it.
			OnBuiltInSongsUpdated();
		}
		
		// Runs even when no songs array was found, so a count from an earlier build can still be
		// stored.
		UpdateSongCountIfReady();
	}
	
	private void Instance_OnDataLoaded(object sender, System.EventArgs e)
	{
		UpdateSongCountIfReady();
	}
	
	/// <summary>
	/// songList is null until PopulateSongList has run, so nothing is stored before Start has built
	/// the list.
	/// </summary>
	private void UpdateSongCountIfReady()
	{
		if (songList != null && DataMgr.Instance.hasFinalized && OTAAssetMgr.Instance.IsDone() && SaveData.Instance.hasLoaded)
			SaveData.Instance.GetPrivateData().GetLocalData().SetValue("local_song_count", songList.Length);
	}
	
	private void ExtractArtistsAndAlbums()
	{
		HashSet<string> artistSet = new HashSet<string>();
		HashSet<string> albumSet = new HashSet<string>();
		HashSet<int> yearSet = new HashSet<int>();
		// Empty strings and years of 0 or less are left out. Bundled songs without a year tag get
		// 1960, so they are included.
		foreach (Song s in songList)
		{
			if (s.GetArtist() != string.Empty)
				artistSet.Add(s.GetArtist());
			if (s.GetAlbum() != string.Empty)
				albumSet.Add(s.GetAlbum());
			if (s.GetYear() > 0) 
				yearSet.Add(s.GetYear());
		}
		// HashSet order is unspecified, so each array is sorted after copying. Strings use the
		// default culture-sensitive comparison.
		artistList = new string[artistSet.Count];
		artistSet.CopyTo(artistList);
		System.Array.Sort<string>(artistList);
		
		albumList = new string[albumSet.Count];
		albumSet.CopyTo(albumList);
		System.Array.Sort<string>(albumList);
		
		yearList = new int[yearSet.Count];
		yearSet.CopyTo(yearList);
		System.Array.Sort<int>(yearList);
	}
	
	public LocalSong[] GetSongsByArtist(string artist)
	{
		// Uses an exact, case-sensitive match and returns an empty array when nothing matches.
		return new List<LocalSong>(System.Array.FindAll<LocalSong>(songList, delegate(LocalSong ls) { return ls.GetArtist() == artist; })).ToArray();
	}
	
	public LocalSong[] GetSongsFromYear(int year)
	{
		return new List<LocalSong>(System.Array.FindAll<LocalSong>(songList, delegate(LocalSong ls) { return ls.GetYear() == year; })).ToArray();
	}
	
	public LocalSong FindMatch(Song s)
	{
		// Matches on title and artist only and returns the first hit in songList order. A device
		// song therefore wins over a bundled song with the same metadata. Returns null when
		// nothing matches.
		return System.Array.Find<LocalSong>(songList, delegate(LocalSong ls) { return ls.GetTitle() == s.GetTitle() && ls.GetArtist() == s.GetArtist(); });
			
	}
	
	private void Start()
	{
		// May import bundled songs at once. started is still false, so that import does not build
		// the list yet.
		CoreStart();
		
		// Get a reference to the plugin's Music Library & Music Player Java classes, and set their context.
		using (AndroidJavaClass beatniksActivity = new AndroidJavaClass("com.ralravel.beatniks.BeatniksActivity"))
		{
			javaActivity = beatniksActivity.GetStatic<AndroidJavaObject>("context"); // Set the plugin context of this player

			// So that the plugin knows how to pass messages back to us
			javaActivity.Call("setUnityMusicPlayerName", gameObject.name);

			// Get our JNI music library and music player singletons
			javaMusicLibrary = javaActivity.Call<AndroidJavaObject>("getMusicLibrary");
			javaMusicPlayer = javaActivity.Call<AndroidJavaObject>("getMusicPlayer");
		}
		
		// If the import has not happened yet, the list is built later through
		// OnBuiltInSongsUpdated, once started is true.
		if (builtInSongs != null)
		{
			PopulateSongList(); // Convert the entries in the song list to our Song objects.
			ExtractArtistsAndAlbums();
			UpdateSongCountIfReady();
		}
		
		started = true;
	}
	
	protected void OnBuiltInSongsUpdated()
	{
		if (!started)
			return;
		
		PopulateSongList(); // Convert the entries in the song list to our Song objects.
		ExtractArtistsAndAlbums();
	}
	
	private void PopulateSongList()
	{
		List<LocalSong> songs = new List<LocalSong>();
		
		// Each cursor is created, walked from first to last, and closed before the next one is
		// opened.
		javaMusicLibrary.Call("createCursor");

		// Query the music library for all songs on the device.
		if (!javaMusicLibrary.Call<bool>("isCursorNull") && javaMusicLibrary.Call<bool>("moveToFirst"))
		{
			// Store the title, artist, album, genre, duration, and _id for each song found on the device.
			do
			{
				string title = javaMusicLibrary.Call<string>("getEntryTitle");
				string artist = javaMusicLibrary.Call<string>("getEntryArtist");
				string album = javaMusicLibrary.Call<string>("getEntryAlbum");
				string genre = javaMusicLibrary.Call<string>("getEntryGenre");
				long id = javaMusicLibrary.Call<long>("getEntryId");
				float duration = javaMusicLibrary.Call<float>("getEntryDurationSeconds");
				string path = javaMusicLibrary.Call<string>("getEntryPath");
				int year = javaMusicLibrary.Call<int>("getEntryYear");
				
				LocalSong ls = new LocalSong(title, artist, album, genre, duration, year, id, path, false);
				songs.Add(ls);
			}
			while (javaMusicLibrary.Call<bool>("moveToNext"));
		}
		
		javaMusicLibrary.Call("closeCursor");
		
		// Bundled songs get id -1 and an absolute path; playback sends that path instead of an id.
		foreach(BuiltInSongInfo info in builtInSongs)
		{
			long id = -1;
			string path = Application.persistentDataPath + "/Songs/" + info.path;
			
			LocalSong ls = new LocalSong(info.title, info.artist, info.album, info.genre, info.duration, info.year, id, path, true);
			songs.Add(ls);
		}
		
		songList = songs.ToArray();;
		
		// Parallel lists: index i in one matches index i in the other. The playlist cursor is
		// closed before any cursor for a playlist's songs opens.
		List<long> playlistIDs = new List<long>();
		List<string> playlistNames = new List<string>();
		
		javaMusicLibrary.Call("createPlaylistCursor");
		if (!javaMusicLibrary.Call<bool>("isPlaylistCursorNull") && javaMusicLibrary.Call<bool>("moveToFirstPlaylist"))
		{
			do
			{
				string playlistName = javaMusicLibrary.Call<string>("getPlaylistEntryName");
				long playlistID = javaMusicLibrary.Call<long>("getPlaylistEntryId");
				playlistIDs.Add(playlistID);
				playlistNames.Add(playlistName);
			}
			while (javaMusicLibrary.Call<bool>("moveToNextPlaylist"));
		}
		
		javaMusicLibrary.Call("closePlaylistCursor");
		
		List<LocalPlaylist> playlistList = new List<LocalPlaylist>();
		
		for (int i = 0; i < playlistIDs.Count; ++i)
		{
			long playlistID = playlistIDs[i];
			string playlistName = playlistNames[i];
			
			javaMusicLibrary.Call("createCursorForPlaylistSongs", playlistID);
			// Playlists whose song cursor is null or empty are left out of playlists entirely.
			if (!javaMusicLibrary.Call<bool>("isPlaylistSongsCursorNull") && javaMusicLibrary.Call<bool>("moveToFirstPlaylistSong"))
			{
				List<LocalSong> pSongs = new List<LocalSong>();

				do
				{
					long songID = javaMusicLibrary.Call<long>("getPlaylistSongEntryId");
					// Member ids are looked up in songList, which is already assigned above. Ids
					// that are not found are dropped from the playlist.
					LocalSong s = FindSongByID(songID);
					if (s != null)
						pSongs.Add(s);
				}
				while (javaMusicLibrary.Call<bool>("moveToNextPlaylistSong"));
				LocalPlaylist p = new LocalPlaylist(pSongs.ToArray());
				p.Name = playlistName;
				playlistList.Add(p);
				Debug.Log("Added playlist '" + playlistName + "' with " + p.GetNumSongs() + " songs");
			}
		}
		
		Debug.Log("Found " + playlistList.Count + " playlists...");
		
		playlists = playlistList.ToArray();
		
		// Raised after both songList and playlists are set, with null event args.
		if (OnSongListPopulated != null)
		{
			OnSongListPopulated(this, null);
		}
	}
	
	/// <summary>
	/// Linear search where the first match wins. Bundled songs all carry id -1, so a lookup for -1
	/// returns the first bundled song.
	/// </summary>
	private LocalSong FindSongByID(long id)
	{
		foreach (LocalSong ls in songList)
		{
			if (ls.GetID() == id)
				return ls;
		}
		return null;
	}
	#endregion

	#region Playback Control Methods (Local Playlists)
	// Play the songs as a playlist.
	public override void Play(LocalPlaylist p)
	{
		currentPlaylist = p;
		// Tracking starts at the first song of the list just sent to Java.
		playlistIdx = 0;
		
		// Create the playlist on the Java side, then add the songs (using their id as the key).
		javaMusicPlayer.Call("createPlaylist");
		for (int i = 0; i < p.GetNumSongs(); i++)
		{
			// Device songs are sent by media id with an empty path; bundled songs are sent with id
			// -1 and their file path.
			javaMusicPlayer.Call("addSongToPlaylist", p.GetLocalSong(i).IsBuiltIn() ? -1 : p.GetLocalSong(i).GetID(), p.GetLocalSong(i).IsBuiltIn() ? p.GetLocalSong(i).GetPath() : string.Empty);
		}

		// The plugin later reports prepared and started states through the message handlers.
		SetPlaybackState(PlaybackState.kPreparing);
		javaMusicPlayer.Call("playPlaylist");
	}

	// Stop playing the previously selected song or playlist.
	public override void Stop()
	{
		// Don't waste time
		if (GetPlaybackState() == PlaybackState.kStopped || GetPlaybackState() == PlaybackState.kIdle)
			return;
		
		// State changes before the Java stop call, so listeners see kStopped first.
		SetPlaybackState(PlaybackState.kStopped);
		
		javaMusicPlayer.Call("stopSong");
		currentPlaylist = null;
	}

	// Pause playback.
	public override void Pause()
	{
		if (GetPlaybackState() != PlaybackState.kPlaying)
		{
			return;
		}

		javaMusicPlayer.Call("pauseSong");
		SetPlaybackState(PlaybackState.kPaused);
	}

	// Resume (unpause) playback.
	public override void Resume()
	{
		// Also starts a song that was prepared but never played, as after Prepare.
		if (GetPlaybackState() == PlaybackState.kPrepared || 
		    GetPlaybackState() == PlaybackState.kPaused)
		{
			javaMusicPlayer.Call("resumeSong");
			SetPlaybackState(PlaybackState.kPlaying);
		}
	}
	#endregion

	#region Playback Control Methods (Local Songs)
	// Prepare the player for playing the selected song.
	public override void Prepare(LocalSong s)
	{
		Debug.Log("Calling prepare");
		if (GetPlaybackState() == PlaybackState.kPlaying)
		{
			Stop();
		}
		
		// A song is always considered a playlist with one song.
		
		currentPlaylist = s.MakeLocalPlaylist();
		playlistIdx = 0;
		
		SetPlaybackState(PlaybackState.kPreparing);
		// Prepares without starting. Once the plugin reports kPrepared, Resume starts playback.
		javaMusicPlayer.Call("prepareSong", s.IsBuiltIn() ? -1 : s.GetID(), s.IsBuiltIn() ? s.GetPath() : string.Empty);
	}
	#endregion

	#region Playback Control Methods (Playback Controls)
	public override void Seek(float seconds)
	{
		// Seeking a prepared song marks it paused, and Resume still accepts that state.
		if (GetPlaybackState() == PlaybackState.kPrepared)
			SetPlaybackState(PlaybackState.kPaused);
		// The plugin takes whole milliseconds, so 12.3456 s becomes 12345 ms.
		javaMusicPlayer.Call("seek", (int)(seconds * 1000));
		// Resets the extrapolation baseline so that GetSongTime reports the new position at once.
		songTimeAtLastSync = seconds;
		timeAtLastSync = Time.realtimeSinceStartup;
	}
	
	public override Song GetCurrentSong()
	{
		if (currentPlaylist == null) return null;
		// playlistIdx is -1 after the playlist completes and can run past the end after the last
		// song completes; both cases return null.
		if(playlistIdx >= 0 && playlistIdx < currentPlaylist.GetNumSongs())
			return currentPlaylist.GetSong(playlistIdx);
		return null;
	}
	
	/// <summary>
	/// The last position read from the plugin, and the realtime clock reading taken at that moment.
	/// </summary>
	private float songTimeAtLastSync = 0.0f;
	private float timeAtLastSync = 0.0f;
	
	public override float GetSongTime()
	{
		// Reads the plugin position at most about once a second and extrapolates in between.
		// Example: synced at 30.0 s at realtime 100.0, a query at 100.6 returns 30.6.
		if (Time.realtimeSinceStartup - timeAtLastSync > 1.0f)
			SyncTime();
		
		return songTimeAtLastSync + (Time.realtimeSinceStartup - timeAtLastSync);
	}
	
	private void SyncTime()
	{
		// Integer milliseconds become float seconds: 45250 becomes 45.25.
		songTimeAtLastSync = javaMusicPlayer.Call<int>("getMusicMs") / 1000.0f;
		timeAtLastSync = Time.realtimeSinceStartup;
	}
	
	public override float GetSongDuration()
	{
		return (float)javaMusicPlayer.Call<int>("getMusicDurationMs") / (float)1000.0;
	}
	#endregion

	#region Event Handling
	// Receive a message string from the Android plugin regarding any playback errors.
	public void OnSongErrorMsg(string error)
	{
		SetPlaybackState(PlaybackState.kError);
		
		Debug.LogError("Playback error " + error);
	}
	
	// Receive a message from Android indicating that a song has finished playing.
	public void OnSongCompletedMsg(string str)
	{
		// Listeners get the song that just ended before the index moves on.
		SetPlaybackState(PlaybackState.kFinished);
		SongFinished(GetCurrentSong());
		++playlistIdx;
	}
	
	public void OnPlaylistCompletedMsg(string str)
	{
		currentPlaylist = null;
		// -1 makes GetCurrentSong return null.
		playlistIdx = -1;
		SetPlaybackState(PlaybackState.kFinished);
	}
	
	// Received a song prepared message.
	public void OnSongPreparedMsg(string str)
	{
		SetPlaybackState(PlaybackState.kPrepared);
	}
	
	// Received a song start message.
	public void OnSongStartMsg(string str)
	{
		SetPlaybackState(PlaybackState.kPlaying);
	}
	
	// Received a song preparing message.
	public void OnSongPreparingMsg(string str)
	{
		SetPlaybackState(PlaybackState.kPreparing);
	}
	
	public void OnLostAudioFocus(string str)
	{
		// Only records paused state; no call is made to the Java player.
		SetPlaybackState(PlaybackState.kPaused);
	}
	
	public void OnHeadphonesRemoved(string str)
	{
		SetPlaybackState(PlaybackState.kPaused);
	}
	#endregion
	
	#region Playback Control Methods
	public override int GetCurrentPlaylistIdx()
	{
		// Asks the Java player on every call instead of using the local playlistIdx.
		return javaMusicPlayer.Call<int>("getCurrentPlaylistIdx");
	}
	
	public override Playlist GetCurrentPlaylist()
	{
		return currentPlaylist;
	}
	
	public override void NextSong()
	{
		javaMusicPlayer.Call("nextSong");
		// After skipping, the local index is re-synced from Java so GetCurrentSong follows the
		// plugin.
		playlistIdx = GetCurrentPlaylistIdx();
	}
	
	public override void PreviousSong()
	{
		javaMusicPlayer.Call("previousSong");
		playlistIdx = GetCurrentPlaylistIdx();
	}
	#endregion
}
