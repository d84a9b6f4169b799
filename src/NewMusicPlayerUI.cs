/*
 * Drives a music player window: it shows the local song and playlist lists, filters them by search
 * text and sort mode, starts playback of ordered or shuffled song lists, and keeps the play, skip
 * and now-playing widgets in step with the shared player. SourceData wraps the two list populators
 * so search text and sort choice reach both lists together. UI callbacks and player events all end
 * in the Refresh* methods and EnsureSongSelected, which raises OnNewSongPlaying so listeners can
 * redraw the selection. A Facebook tab shows connection, scraping and help panels from login
 * state, unlock state and a saved flag. Start subscribes to the player, local library and Facebook
 * manager, and OnDestroy removes those handlers again.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System;
using P31.NetworkRequests;
using P31.ResourceLarry;
using P31.RestKit;
using P31.RestKit.Network;
using Extensions;

public class NewMusicPlayerUI : MonoBehaviour
{
	/// <summary>
	/// The playback-building path in ReshufflePlaylist only acts when the source is kLocal, and
	/// Awake sets kLocal as the source.
	/// </summary>
	public enum SongSource
	{
		kLocal,
		kRhapsody
	};
	
	/// <summary>
	/// ByArtist is the first value, so it is also the default of any unset SongFilter field, such
	/// as SourceData's last filter before Start forces ByTitle.
	/// </summary>
	public enum SongFilter
	{
		ByArtist,
		ByTitle,
		Playlists
	};
	
	// Singleton
	public static NewMusicPlayerUI Instance {
		get;
		private set;
	}
	
	#region Class Members
	
		[Header("Local Player")]
		
		// Song List
		public InfiniteListPopulator LocalSongPopulator;
		public UITable SongTable;
		
		// Playlist List
		public InfiniteListPopulator LocalPlaylistPopulator;
		public UITable PlaylistTable;
		
		public UIDragScrollView scrollViewDrag;
		
		[Header("Passive Listening")]
		public GameObject facebookConnect;
		public GameObject facebookConnected;
		public GameObject facebookDisconnected;
		public UIToggle facebookScraping;
		public GameObject helpshiftSetup;
		public GameObject helpshiftTroubleshooting;
		public GameObject spokesmonsterConnected;
		public GameObject spokesmonsterDisconnected;
	
		[Header("Tabs")]
		public UIToggle PlayerToggle;
		public UIToggle PassiveListeningToggle;
		public GameObject PlayerTab;
		public GameObject ListeningTab;
		public TextTokenNGUILabel MessageTextHeader;
		public TextTokenNGUILabel MessageTextBody;
		public string noPlaylistsHeader;
		public string noPlaylistsBody;
		public string noSearchResultsHeader;
		public string noSearchResultsBody;
	
		[Header("Song Filter")]
		public UIToggle PlaylistToggle;
		public UIToggle ByTitleToggle;
		public UIToggle ByArtistToggle;
	
		[Header("Search")]
		public UIInput InputField;
		public UIButton SearchClearButton;

		[Header("Now Playing")]
		public UILabel NowPlayingSongTitle;
		public UILabel NowPlayingArtistTitle;
		public UIWidget PlayWidget;
		public UIWidget PauseWidget;
		
		public UIButton PlayButton;
		public UIButton NextButton;
		public UIButton PrevButton;
		public UIToggle ShuffleToggle;
		/// <summary>
		/// Shuffle state last applied by ReshufflePlaylist; used to put the toggle back when a
		/// reshuffle is refused while the player is preparing.
		/// </summary>
		private bool isShuffled;
		
		// Essential variables
		private Focusable	_focusable;
		private bool 		_isSearching;
		/// <summary>
		/// True while OnCurrentSongChanges or EnsureSongSelected runs; ReshufflePlaylist returns at
		/// once while it is set, so handlers reacting to those refreshes cannot rebuild the play
		/// list.
		/// </summary>
		private bool 		_isRefreshingForNewSong = false;
		private bool 		_scrollable = true;
		
		// Misc State
		private Playlist 		_curPlaylist = null;
		/// <summary>
		/// When true, CloseWindow stops playback and clears this flag.
		/// </summary>
		private bool			_requireConfirmationMode;
		
		public event SelectedSongHandler OnNewSongPlaying;
		public event SelectedSongHandler OnSongPauseStatusChanged;
		public event SelectedSongHandler OnSongSelectionConfirmed;
		public event EventHandler OnWindowCanceled;
		
		// Data Sources
		private SongSource _songSource;
		private SourceData GetSourceData() { return _sourceData; }
		private SourceData _sourceData;
	
		/// <summary>
		/// Pairs the song list and playlist list data so that search text and sort changes are
		/// pushed to both, and remembers which filter was applied last.
		/// </summary>
		private class SourceData
		{
			public SongListData		SongList;
			public SongListData		PlaylistList;
			
			private SongFilter		_lastFilter;
			
			public SourceData(InfiniteListPopulator songPopulator, InfiniteListPopulator playlistPopulator)
			{
				SongList = new SongListData(songPopulator);
				PlaylistList = new SongListData(playlistPopulator);
			}
			
			public void UpdateSearchText(string newSearchText)
			{
				SongList.SetSearchFilter(newSearchText);
				PlaylistList.SetSearchFilter(newSearchText);
			}
			
			/// <summary>
			/// Playlists are always sorted by title; the song list keeps its previous sort when
			/// Playlists is chosen, so going ByArtist then Playlists leaves songs still ordered by
			/// artist.
			/// </summary>
			public void UpdateFilter(SongFilter f)
			{
				_lastFilter = f;
				
				if (f != SongFilter.Playlists)
					SongList.SetSortFilter(f);
				
				PlaylistList.SetSortFilter(SongFilter.ByTitle);
			}
			
			public SongFilter LastFilter()
			{
				return _lastFilter;
			}
		};
	
		public class SelectedSongEventArgs : EventArgs
		{
			public Song	SelectedSong;
			public Playlist SelectedPlaylist;
			public bool paused;
			/// <summary>
			/// Reads the paused state from the shared player at construction time, so it reflects
			/// the state at the moment the event is raised.
			/// </summary>
			public SelectedSongEventArgs(Song s, Playlist p)
			{
				SelectedSong = s;
				SelectedPlaylist = p;
				paused = MasterMusicPlayer.Instance.GetPlaybackState() == PlaybackState.kPaused;
			}
			
			/// <summary>
			/// Used when the caller already knows the new pause state and passes it in directly.
			/// </summary>
			public SelectedSongEventArgs(Song s, Playlist p, bool paused)
			{
				SelectedSong = s;
				SelectedPlaylist = p;
				this.paused = paused;
			}
		};
		
		public delegate void SelectedSongHandler(object sender, SelectedSongEventArgs e);

		public string UnknownTitleToken = "songlist_unknown_title";
		public string UnknownArtistToken = "songlist_unknown_artist";
	
	#endregion
	
	#region Monobehavior Methods
	
		/// <summary>
		/// Sets the singleton and builds SourceData here, before Start or any other component's
		/// Start can call methods that depend on GetSourceData.
		/// </summary>
		void Awake() 
		{
			Instance = this;
			
			LocalSongPopulator.SetStartIndex(0);
			LocalPlaylistPopulator.SetStartIndex(0);
			
			_sourceData = new SourceData(LocalSongPopulator, LocalPlaylistPopulator);
			
			_focusable = gameObject.GetComponent<Focusable>();
			
			// Making this the default for now
			_songSource = SongSource.kLocal;
		}

		void Start()
		{		
			// Forced so the ByTitle filter is applied and its toggle set even though no toggle
			// change has happened yet.
			OnSongFilterChanged(true, SongFilter.ByTitle);
			
			if (MasterMusicPlayer.Instance != null)
			{
				MasterMusicPlayer.Instance.OnCurrentSongChanged += OnCurrentSongChanges;
				MasterMusicPlayer.Instance.OnPlaybackStateChanged += OnPlaybackStateChanged;
				MasterMusicPlayer.Instance.OnSongFinished += OnSongFinished;
				
				// Shows whatever song the shared player already has, since the change event for it
				// may have fired before this window subscribed.
				RefreshCurrentSong(MasterMusicPlayer.Instance.GetCurrentSong());
			}
			
			if (LocalMusicPlayer.Instance != null)
			{
				LocalMusicPlayer.Instance.OnSongListPopulated += Instance_OnSongListPopulated;
				RepopulateSongList (LocalMusicPlayer.Instance.songList);
				RepopulatePlaylistList (LocalMusicPlayer.Instance.playlists);
			}

			// Everything is hidden first; Instance_OnLoginStatusChanged then turns on just the
			// panels matching the current state.
			facebookConnect.SetActive (false);
			facebookConnected.SetActive (false);
			facebookDisconnected.SetActive (false);
			spokesmonsterConnected.SetActive (false);
			spokesmonsterDisconnected.SetActive (false);
			facebookScraping.Set (false);
			
			if(BeatniksFacebookMgr.Instance != null)
			{
				BeatniksFacebookMgr.Instance.OnLoginStatusChanged += this.Instance_OnLoginStatusChanged;
				BeatniksFacebookMgr.Instance.OnPermissionsUpdated += this.Instance_OnPermissionsUpdated;
				Instance_OnLoginStatusChanged(null, null);
			}
			
			RefreshPlayButton();
			RefreshSkipButtons();
			RefreshSearchFiltering();
		}
		
		void Instance_OnSongListPopulated (object sender, System.EventArgs e)
		{
			RepopulateSongList (LocalMusicPlayer.Instance.songList);
			RepopulatePlaylistList (LocalMusicPlayer.Instance.playlists);
		}
		
		/// <summary>
		/// On authorization the help button is unlocked and the whole panel refreshed; that refresh
		/// resets the scraping toggle to false and then sets it back to true because authorization
		/// holds.
		/// </summary>
		void Instance_OnPermissionsUpdated (object sender, EventArgs args)
		{
			if(BeatniksFacebookMgr.Instance.IsAuthorizedToReadMusic())
			{
				facebookScraping.Set(true);
				UnlockMgr.Instance.Unlock("streaming_help_button");
				Instance_OnLoginStatusChanged(null, null);
			}
			else
				facebookScraping.Set(false);
		}
		
		/// <summary>
		/// Hides all status panels, syncs the scraping unlock with session validity, then shows one
		/// combination: connect plus disconnected when locked, or the scraping toggle with
		/// connected or disconnected panels when unlocked.
		/// </summary>
		void Instance_OnLoginStatusChanged (object sender, EventArgs e)
		{
			facebookConnect.SetActive (false);
			facebookConnected.SetActive (false);
			facebookDisconnected.SetActive (false);
			spokesmonsterConnected.SetActive (false);
			spokesmonsterDisconnected.SetActive (false);
			facebookScraping.Set (false);
			
			if(BeatniksFacebookMgr.Instance != null)
			{
				if (BeatniksFacebookMgr.Instance.IsSessionValid())
				{
					UnlockMgr.Instance.Unlock ("scraping_toggle_bar");
				}
				else
				{
					UnlockMgr.Instance.Lock ("scraping_toggle_bar");
				}
			
				if (!UnlockMgr.Instance.GetData("scraping_toggle_bar").GetUnlocked()) 
				{
					facebookConnect.SetActive (true);
					spokesmonsterDisconnected.SetActive (true);
				}
				else
				{
					facebookScraping.gameObject.SetActive (true);
				
					if (BeatniksFacebookMgr.Instance.IsSessionValid())
					{
						facebookConnected.SetActive (true);
						spokesmonsterConnected.SetActive (true);
					}
					else
					{
						facebookDisconnected.SetActive (true);
						spokesmonsterDisconnected.SetActive (true);
					}
					
					if(BeatniksFacebookMgr.Instance.IsAuthorizedToReadMusic())
						facebookScraping.Set(true);
				}
			
				// The saved flag is set by StreamingSetupPressed; once it is set the
				// troubleshooting panel replaces the setup panel.
				if(SaveData.Instance.GetPrivateData().GetLocalData().GetValue("has_viewed_streaming_helpshift", false))
				{
					helpshiftTroubleshooting.SetActive(true);
					helpshiftSetup.SetActive(false);
				}
				else
				{
					helpshiftTroubleshooting.SetActive(false);
					helpshiftSetup.SetActive(true);
				}
			}
			
		}
		
		
		void OnDestroy()
		{
			if (MasterMusicPlayer.Instance != null)
			{
				MasterMusicPlayer.Instance.OnCurrentSongChanged -= OnCurrentSongChanges;
				MasterMusicPlayer.Instance.OnPlaybackStateChanged -= OnPlaybackStateChanged;
				MasterMusicPlayer.Instance.OnSongFinished -= OnSongFinished;
			}
			
			if (LocalMusicPlayer.Instance != null)
			{
				LocalMusicPlayer.Instance.OnSongListPopulated -= Instance_OnSongListPopulated;
			}
			
			if (BeatniksFacebookMgr.Instance != null)
			{
				BeatniksFacebookMgr.Instance.OnLoginStatusChanged -= this.Instance_OnLoginStatusChanged;
				BeatniksFacebookMgr.Instance.OnPermissionsUpdated -= this.Instance_OnPermissionsUpdated;
			}
			
			// Only clears the singleton if it still points here, so a newer instance registered
			// later is not wiped.
			if (Instance == this)
				Instance = null;
		}
		
		/// <summary>
		/// Expects MasterMusicPlayer.Instance to exist; the window registers as a minigame pauser
		/// for as long as it stays enabled.
		/// </summary>
		void OnEnable ()
		{
			MasterMusicPlayer.Instance.isMusicPlayerOpen = true;
			PlayerToggle.Set(true);

			TimeMgr.Instance.AddMinigamePauser(this);
		}
		
		void OnDisable ()
		{
			MasterMusicPlayer.Instance.isMusicPlayerOpen = false;
			TimeMgr.Instance.RemoveMinigamePauser(this);
		}
		
	#endregion
	
	#region Player Control
	
		/// <summary>
		/// Stops every coroutine on this component, not only a search, and only when a search is
		/// flagged as running.
		/// </summary>
		void CancelRhapsodySearch ()
		{
			if (_isSearching)
			{
				StopAllCoroutines();
				
				_isSearching = false;
			}
		}
		
		/// <summary>
		/// Builds a new play list and hands it to the shared player: shuffled, the starting song
		/// comes first and the other filtered songs follow in random order; unshuffled, play runs
		/// from the starting song's position to the end. Example with filtered songs A, B, C, D and
		/// start C: shuffled gives C then A, B, D in random order; unshuffled gives C, D.
		/// </summary>
		public void ReshufflePlaylist (Song optionalStartingSong = null, Playlist optionalPlaylist = null)
		{
			if (_isRefreshingForNewSong)
			{
				return;
			}
			
			// With no current song, no starting song and no playlist there is nothing to start
			// from.
			if (MasterMusicPlayer.Instance.GetCurrentSong() == null &&  optionalStartingSong == null && optionalPlaylist == null)
			{
				return;
			}
			
			// While the player is preparing, no new list is built; listeners are re-notified and
			// the shuffle toggle is put back to the last applied value.
			if (MasterMusicPlayer.Instance.GetPlaybackState() == PlaybackState.kPreparing)
			{
				EnsureSongSelected();
				
				// Prevent infinite recursion! 
				if (ShuffleToggle.value != isShuffled)
					ShuffleToggle.value = isShuffled;
				return;
			}
			
			BeatniksDebugMgr.Log (MasterMusicPlayer.Instance.GetPlaybackState());
			
			if (optionalPlaylist != null)
			{
				_curPlaylist = optionalPlaylist;
			}
			else
			{
				_curPlaylist = null;
			}
			
			bool shuffled = ShuffleToggle.value;
			isShuffled = shuffled; //do it manually here
			
			Song startingSong = optionalStartingSong;
			
			// A given playlist always starts at its first song, overriding any starting song
			// passed in.
			if (_curPlaylist != null)
			{
				startingSong = _curPlaylist.GetSong(0);
			}
			else if (startingSong == null)
			{
				startingSong = MasterMusicPlayer.Instance.GetCurrentSong();
			}
			
			List<Song> playlist = new List<Song>();

			if (shuffled)
			{
				// Every filtered song except the starting one is collected, then drawn out one at
				// a time at a random position, which yields a uniform random order of the rest.
				List<Song> toShuffle = new List<Song>(NumSongs(true));

				for (int i = 0; i < NumSongs(true); i++) 
				{
					Song song = GetSongAtIndex(i);
					if (song != startingSong)
					{
						toShuffle.Add(song);
					}
				}

				playlist.Add(startingSong);

				while (toShuffle.Count > 0) 
				{
					int next = UnityEngine.Random.Range(0, toShuffle.Count);
					playlist.Add(toShuffle[next]);
					toShuffle.RemoveAt(next);
				}
			} 
			else
			{
				int index = FindIndexOfSong (startingSong);
				
				// A starting song not found in the current list falls back to playing from the
				// first position.
				if (index == -1)
				{
					index = 0;
				}
				
				for (int i = index; i < NumSongs(true); i++) 
				{
					playlist.Add(GetSongAtIndex(i));
				}
			}
			
			if (playlist.Count == 0)
			{
				return;
			}
			
			if (_songSource == SongSource.kLocal)
			{
				LocalSong[] loacalPlaylist = new LocalSong[playlist.Count];
				int index = 0;
				foreach (Song curSong in playlist)
				{
					// The as cast makes any entry that is not a LocalSong a null element in the
					// array.
					loacalPlaylist[index] = curSong as LocalSong;
					index++;
				}
				
				LocalPlaylist playableList = new LocalPlaylist (loacalPlaylist);
				
				MasterMusicPlayer.Instance.Play(playableList);
				
				Dictionary<string, object> eventParams = new Dictionary<string, object>();
				// Analytics reports the first song of the new list, which is the starting song in
				// both the shuffled and unshuffled cases.
				eventParams["song"] = playableList.GetSong(0).GetTitle();
				eventParams["artist"] = playableList.GetSong(0).GetArtist();
				
				if (optionalPlaylist != null)
				{
					eventParams["playlist"] = optionalPlaylist.Name;
				}
				
				Analytics.Instance.PostEvent ("song_selected", eventParams);
			}
			
			RefreshSkipButtons();
		}
		
		public void OnShuffleStateChanged ()
		{
			ReshufflePlaylist(null, _curPlaylist);
		}
	
		/// <summary>
		/// Toggles only between playing and paused; in any other state nothing is sent to the
		/// player and only the button is refreshed. The pause event carries an explicit paused flag
		/// matching the requested action.
		/// </summary>
		public void OnPlayButtonPressed () 
		{
			if (MasterMusicPlayer.Instance != null) 
			{
				if (MasterMusicPlayer.Instance.GetPlaybackState() == PlaybackState.kPlaying) 
				{
					HUDMgr.Instance.PlayClickOff();
					MasterMusicPlayer.Instance.Pause();
					
					if (OnSongPauseStatusChanged != null)
					{
						OnSongPauseStatusChanged(this, new SelectedSongEventArgs(MasterMusicPlayer.Instance.GetCurrentSong(), _curPlaylist, true));
					}
				} 
				else if (MasterMusicPlayer.Instance.GetPlaybackState() == PlaybackState.kPaused) 
				{
					HUDMgr.Instance.PlayClickOn();	
					MasterMusicPlayer.Instance.Resume();
					
					if (OnSongPauseStatusChanged != null)
					{
						OnSongPauseStatusChanged(this, new SelectedSongEventArgs(MasterMusicPlayer.Instance.GetCurrentSong(), _curPlaylist, false));
					}
				}
				
				RefreshPlayButton();
			}
		}
		
		public void OnSearchFieldChanged ()
		{
			RefreshSearchFiltering ();
		}
		
		/// <summary>
		/// With a playlist chosen, both the filtered and unfiltered counts are the playlist's song
		/// count; otherwise the song list gives its filtered or total count.
		/// </summary>
		int NumSongs (bool filtered = false)
		{	
			if (filtered)
			{
				if (_curPlaylist != null) return _curPlaylist.GetNumSongs ();
				else
					
					return GetSourceData().SongList.NumFilteredItems();
			}
			else
			{
				
				if (_curPlaylist != null) return _curPlaylist.GetNumSongs ();
				else
					return GetSourceData().SongList.NumItems();
			}
		}
		
		/// <summary>
		/// Returns the first position whose song is the same reference as s, or -1 when none
		/// matches.
		/// </summary>
		int FindIndexOfSong (Song s)
		{
			for(int i = 0; i < NumSongs(); ++i)
			{
				if(GetSongAtIndex(i) == s)
				{
					return i;
				}
			}
							
			return -1;
		}
		
		/// <summary>
		/// Playlist indexes outside 0..count-1 give null; for the song list the index is passed on
		/// with the filtered flag set.
		/// </summary>
		Song GetSongAtIndex (int idx)
		{
			if (_curPlaylist != null)
			{
				if (idx >= 0 && idx < _curPlaylist.GetNumSongs())
				{
					return _curPlaylist.GetSong (idx);
				}
			}
			else
			{
				return GetSourceData().SongList.GetSong (idx, true);
			}
				
			return null;
		}
		
		/// <summary>
		/// Asks the shared player to advance when it has a playlist and its index is below that
		/// playlist's song count.
		/// </summary>
		public void OnSkipForwardPressed () 
		{			
			Playlist currentPlaylist = MasterMusicPlayer.Instance.GetCurrentPlaylist();
			int currentIdx = MasterMusicPlayer.Instance.GetCurrentPlaylistIdx();
			
			if (currentPlaylist != null && currentIdx < currentPlaylist.GetNumSongs()) 
			{
				MasterMusicPlayer.Instance.NextSong();
			}
		}

		public void OnSkipBackPressed () 
		{
			Playlist currentPlaylist = MasterMusicPlayer.Instance.GetCurrentPlaylist();
			int currentIdx = MasterMusicPlayer.Instance.GetCurrentPlaylistIdx();
			
			// Going back needs a current index of at least 1, so the first song has no previous
			// one.
			if (currentPlaylist != null && currentIdx >= 1) 
			{
				MasterMusicPlayer.Instance.PreviousSong();
			}
		}
		
		public void ClearSearchText ()
		{
			InputField.value = string.Empty;
		}
		
		/// <summary>
		/// Removes characters matched by the pattern and writes the cleaned text back into the
		/// field, lowercases it, pushes it to both lists and refreshes both tables, then picks the
		/// empty-result message and scroll state for whichever list is showing.
		/// </summary>
		void RefreshSearchFiltering ()
		{
			Regex regexEmoji = new Regex (@"[\uFE00-\uFE0F]|[\u2000-\u20FF]|[\u2A00-\u2BFF]|[\u2500-\u27BF]|[\uFE00-\uFE0F]|\uD83C[\uDC00-\uDFFF]|\uD83D[\uDE00-\uDE4F|\uDE80-\uDEC0|\uDE81-\uDEC5|\uDC00-\uDDFF]");
			InputField.value = regexEmoji.Replace(InputField.value, string.Empty);
			
			string searchString = InputField.value;
			searchString = searchString.ToLowerInvariant();
			
			if (_songSource == SongSource.kLocal || 
				(_songSource == SongSource.kRhapsody && GetSourceData().LastFilter() == SongFilter.Playlists)		// Playlists are still retrieved on Local (worst case)
			)
			{
				GetSourceData().UpdateSearchText(searchString);
				
				LocalSongPopulator.RefreshTableView();
				LocalPlaylistPopulator.RefreshTableView();
				
				if (GetSourceData().LastFilter() == SongFilter.Playlists)
				{
					// The no-results header appears only when playlists exist but none match; with
					// zero playlists neither branch runs, so the no-playlists message from
					// OnSongFilterChanged stays up.
					if (GetSourceData().PlaylistList.NumItems() > 0 && GetSourceData().PlaylistList.NumFilteredItems() == 0)
					{
						SetMessageTextHeaderToken(noSearchResultsHeader);
						SetTextMessageShowing(true, false);
					}
					else if (GetSourceData().PlaylistList.NumFilteredItems() > 0)
					{
						SetTextMessageShowing(false, true);
						SetScrollable(true);
					}
				}
				else
				{
					if (GetSourceData().SongList.NumFilteredItems() == 0)
					{
						SetMessageTextHeaderToken(noSearchResultsHeader);
						SetTextMessageShowing(true, false);
					}
					else 
					{
						SetTextMessageShowing(false, true);
						SetScrollable(true);
					}
				}
				
				// Fewer than 5 visible items turns scrolling off; e.g. 3 matching songs first
				// enable scrolling above and then disable it here.
				if ((GetSourceData().PlaylistList.NumFilteredItems() < 5 && GetSourceData().LastFilter() == SongFilter.Playlists) ||
					(GetSourceData().SongList.NumFilteredItems() < 5 && GetSourceData().LastFilter() != SongFilter.Playlists))
				{
					SetScrollable(false);
				}
			}
		}
		
		/// <summary>
		/// Acts only on a real change, and applies the value to the drag handler and both
		/// populators together.
		/// </summary>
		void SetScrollable (bool b)
		{
			if (_scrollable != b)
			{
				_scrollable = b;
				
				scrollViewDrag.enabled = b;
				LocalSongPopulator.SetScrollable (b);
				LocalPlaylistPopulator.SetScrollable (b);
			}
		}
		
		void RefreshSkipButtons ()
		{
			if (NextButton == null || PrevButton == null) return;
			
			if (MasterMusicPlayer.Instance != null)
			{
				// Next is enabled only for an index from 0 to count minus 2, and Prev for an index
				// of at least 1; e.g. with 4 songs, index 3 disables Next. Each collider follows
				// its button so disabled buttons also ignore taps. Outside preparing, paused or
				// playing both are off.
				Debug.Log(MasterMusicPlayer.Instance.GetPlaybackState());
				if (MasterMusicPlayer.Instance.GetPlaybackState() == PlaybackState.kPreparing ||
					MasterMusicPlayer.Instance.GetPlaybackState() == PlaybackState.kPaused ||
					MasterMusicPlayer.Instance.GetPlaybackState() == PlaybackState.kPlaying)
				{
					Playlist currentPlaylist = MasterMusicPlayer.Instance.GetCurrentPlaylist();
					int currentIdx = MasterMusicPlayer.Instance.GetCurrentPlaylistIdx();
					
					NextButton.isEnabled = (currentPlaylist == null) ? false : ((currentIdx >= 0) && (currentIdx < currentPlaylist.GetNumSongs() - 1));
					NextButton.collider.enabled = NextButton.isEnabled;
					PrevButton.isEnabled = ((currentPlaylist == null) ? false : currentIdx >= 1);
					PrevButton.collider.enabled = PrevButton.isEnabled;
				}
				else
				{
					NextButton.isEnabled = false;
					NextButton.collider.enabled = false;
					PrevButton.isEnabled = false;
					PrevButton.collider.enabled = false;
				}				
			}
		}
	
		/// <summary>
		/// Paused shows the play icon and playing shows the pause icon, both active; preparing or
		/// prepared shows a dimmed pause icon, and any other state a dimmed play icon, with the
		/// button and its collider disabled.
		/// </summary>
		void RefreshPlayButton ()
		{
			if (PlayWidget == null || PauseWidget == null) return;
			
			if (MasterMusicPlayer.Instance != null) 
			{
				if (MasterMusicPlayer.Instance.GetPlaybackState () == PlaybackState.kPaused) 
				{
					PlayWidget.gameObject.SetActive(true);
					PauseWidget.gameObject.SetActive(false);
					
					PlayButton.enabled = true;
					PlayButton.collider.enabled = true;
					PlayWidget.alpha = 1f;
					
				} 
				else if (MasterMusicPlayer.Instance.GetPlaybackState () == PlaybackState.kPlaying) 
				{
					PlayWidget.gameObject.SetActive(false);
					PauseWidget.gameObject.SetActive(true);
					
					PlayButton.enabled = true;
					PlayButton.collider.enabled = true;
					PauseWidget.alpha = 1f;
				} 
				else 
				{
					if (MasterMusicPlayer.Instance.GetPlaybackState () == PlaybackState.kPrepared ||
						MasterMusicPlayer.Instance.GetPlaybackState () == PlaybackState.kPreparing)
					{
						PlayWidget.gameObject.SetActive(false);
						PauseWidget.gameObject.SetActive(true);
					}
					else
					{
						PlayWidget.gameObject.SetActive(true);
						PauseWidget.gameObject.SetActive(false);
					}
				
					PlayWidget.alpha = 0.5f;
					PauseWidget.alpha = 0.5f;
					PlayButton.enabled = false;
					PlayButton.collider.enabled = false;
				}
			}
		}
		
		/// <summary>
		/// A null song hides both labels; otherwise each label shows the text or, when it is null
		/// or empty, the localized unknown-title or unknown-artist string in angle brackets. Both
		/// labels need a UITextScroll component, which is told the text changed.
		/// </summary>
		void RefreshCurrentSong (Song s)
		{
			if (NowPlayingSongTitle == null || NowPlayingArtistTitle == null) return;
			
			if (s == null) 
			{
				NowPlayingSongTitle.gameObject.SetActive(false);
				NowPlayingArtistTitle.gameObject.SetActive(false);
			}
			else 
			{
				int currentSongIdx = -1;
				for (int i = 0; i < NumSongs(); i++) 
				{
					if (GetSongAtIndex(i) == s) 
					{
						currentSongIdx = i;
						break;
					}
				}
				
				NowPlayingSongTitle.gameObject.SetActive(true);
				NowPlayingArtistTitle.gameObject.SetActive(true);
				
				string songTitleString = s.GetTitle();
				if(songTitleString == null)
					songTitleString = string.Empty;
				
				NowPlayingSongTitle.text = (songTitleString.Length > 0) ? songTitleString : "<" + TextDataMgr.Instance.GetString(UnknownTitleToken) + ">";
				
				string artistString = s.GetArtist();
				if(artistString == null)
					artistString = string.Empty;
				
				NowPlayingArtistTitle.text = (artistString.Length > 0) ? artistString : "<" +  TextDataMgr.Instance.GetString(UnknownArtistToken) + ">";

				NowPlayingSongTitle.GetComponent<UITextScroll>().OnLabelDataUpdated();
				NowPlayingArtistTitle.GetComponent<UITextScroll>().OnLabelDataUpdated();
				
				EnsureSongSelected();
			}
			
		}
		
		/// <summary>
		/// The guard flag stays set across both refreshes so that handlers of the selection event
		/// cannot reshuffle while the new song is being shown.
		/// </summary>
		void OnCurrentSongChanges (MusicPlayer sender, MasterMusicPlayer.CurrentSongChangedEventArgs e) 
		{			
			_isRefreshingForNewSong = true;
			
			RefreshCurrentSong(e.song);
			RefreshSkipButtons();
			
			_isRefreshingForNewSong = false;
		}
		
		void OnPlaybackStateChanged (MusicPlayer sender, MusicPlayer.PlaybackStateEventArgs e) 
		{		
			RefreshPlayButton ();
		}
		
		void OnSongFinished (MusicPlayer sender, MusicPlayer.SongFinishedEventArgs e) 
		{
		}
	
	#endregion
	
	#region Sort Filters
	
		/// <summary>
		/// Orders song list rows by artist label text and, when artists match, by title; each
		/// transform must carry a SongListItem.
		/// </summary>
		public static int ByArtistSort (Transform a, Transform b)
		{
			SongListItem itemA = a.GetComponent<SongListItem>();
			SongListItem itemB = b.GetComponent<SongListItem>();
			
			if (itemA.ArtistLabel.text.Equals(itemB.ArtistLabel.text))
			{
				return String.Compare (itemA.TitleLabel.text, itemB.TitleLabel.text);
			}
			else
			{
				return String.Compare (itemA.ArtistLabel.text, itemB.ArtistLabel.text);
			}
		}
		     
		public static int ByTitleSort (Transform a, Transform b) 
		{
			SongListItem itemA = a.GetComponent<SongListItem>();
			SongListItem itemB = b.GetComponent<SongListItem>();
			
			return String.Compare(itemA.TitleLabel.text, itemB.TitleLabel.text);
		}
	     
		/// <summary>
		/// Orders playlist rows by name label text; each transform must carry a PlaylistListItem.
		/// </summary>
		public static int ByNamePlaylistSort(Transform a, Transform b) 
		{
			PlaylistListItem itemA = a.GetComponent<PlaylistListItem>();
			PlaylistListItem itemB = b.GetComponent<PlaylistListItem>();
			
			return string.Compare(itemA.NameLabel.text, itemB.NameLabel.text);
		}
	
	#endregion
	
	#region UI Callbacks
	
		/// <summary>
		/// Each tab's visibility follows its own toggle, and the game event is reported only when
		/// the passive listening tab is on.
		/// </summary>
		public void OnActiveTabChanged () 
		{
			PlayerTab.SetActive(PlayerToggle.value);
			ListeningTab.SetActive(PassiveListeningToggle.value);

			if (PassiveListeningToggle.value)
			{
				EventMgr.Instance.ReportGameEvent("music_player_passive_tab_selected");
			}
		}
		
		/// <summary>
		/// Precedence is forced filter, then Playlists, ByTitle and ByArtist toggles; with none on
		/// the last filter is kept. Work is done only on a change or when forced, and
		/// EnsureSongSelected runs in every case.
		/// </summary>
		public void OnSongFilterChanged (bool force = false, SongFilter forcedFilter = SongFilter.ByTitle)
		{
			SongFilter lastFilter = GetSourceData().LastFilter();
			SongFilter newFilter = lastFilter;
			
			if (force)
			{
				newFilter = forcedFilter;
			}
			else if (PlaylistToggle.value)
			{
				newFilter = SongFilter.Playlists;
			}
			else if (ByTitleToggle.value)
			{
				newFilter = SongFilter.ByTitle;
			}
			else if (ByArtistToggle.value)
			{
				newFilter = SongFilter.ByArtist;
			}
			
			if (newFilter != lastFilter || force)
			{
				GetSourceData().UpdateFilter (newFilter);
				
				switch (newFilter)
				{
				case SongFilter.Playlists:
					GetSourceData().SongList.Hide();
					GetSourceData().PlaylistList.Show();
					
					// Zero playlists shows the no-playlists header and body; playlists present but
					// none matching shows only the no-results header; fewer than 5 matches only
					// disables scrolling and leaves the message state as it was.
					if (GetSourceData().PlaylistList.NumItems() == 0)
					{
						SetMessageTextHeaderToken(noPlaylistsHeader);
						SetMessageTextBodyToken(noPlaylistsBody);
						SetTextMessageShowing(true, true);
					}
					else if (GetSourceData().PlaylistList.NumFilteredItems() == 0)
					{
						SetMessageTextHeaderToken(noSearchResultsHeader);
						SetTextMessageShowing(true, false);
					}
					else if (GetSourceData().PlaylistList.NumFilteredItems() < 5)
					{
						SetScrollable(false);
					}
					else
					{
						SetTextMessageShowing(false, true);
						SetScrollable(true);
					}
					
					// Setting the toggle after UpdateFilter means a callback from it finds the new
					// filter equal to the last one and does not apply it again.
					PlaylistToggle.value = true;
				break;
					
				case SongFilter.ByArtist:
					GetSourceData().PlaylistList.Hide();
					GetSourceData().SongList.Show();
					
					if (GetSourceData().SongList.NumFilteredItems() == 0)
					{
						SetMessageTextHeaderToken(noSearchResultsHeader);
						SetTextMessageShowing(true, false);
					}
					else if (GetSourceData().SongList.NumFilteredItems() < 5)
					{
						SetScrollable(false);
					}
					else
					{
						SetTextMessageShowing(false, true);
						SetScrollable(true);
					}
					
					ByArtistToggle.value = true;
				break;
					
				case SongFilter.ByTitle:
					GetSourceData().PlaylistList.Hide();
					GetSourceData().SongList.Show();
					
					if (GetSourceData().SongList.NumFilteredItems() == 0)
					{
						SetMessageTextHeaderToken(noSearchResultsHeader);
						SetTextMessageShowing(true, false);
					}
					else if (GetSourceData().SongList.NumFilteredItems() < 5)
					{
						SetScrollable(false);
					}
					else
					{
						SetTextMessageShowing(false, true);
						SetScrollable(true);
					}
				
				ByTitleToggle.value = true;
				break;
				}
				
			}
			
			EnsureSongSelected();
		}
		
		/// <summary>
		/// Raises OnNewSongPlaying with the player's current song and this window's playlist; the
		/// guard flag blocks ReshufflePlaylist while listeners handle it.
		/// </summary>
		void EnsureSongSelected ()
		{
			_isRefreshingForNewSong = true;
			
			Song currentSong = MasterMusicPlayer.Instance.GetCurrentSong();
			Playlist currentPlaylist = _curPlaylist;
			
			// If we're currently playing, tell our listeners (like the part that actually draws the UI showing we're playing what we think we're 
			// playing or selected what we think we've selected).
			if (OnNewSongPlaying != null)
			{
				OnNewSongPlaying (this, new SelectedSongEventArgs (currentSong, currentPlaylist));
			}
			
			_isRefreshingForNewSong = false;
		}
		
	#endregion
	
	#region List Population / Updating
	
		/// <summary>
		/// Clears the song data only when the list holds items; the given source data is used when
		/// not null, otherwise the window's own.
		/// </summary>
		void ClearSongList (SourceData optionalSourceData)
		{
			SourceData sd = optionalSourceData != null ? optionalSourceData : GetSourceData();
			
			if (sd.SongList.NumItems() > 0)
			{
				sd.SongList.SetSongData (null);
			}
		}
		
		void ClearPlaylistList (SourceData optionalSourceData)
		{
			SourceData sd = optionalSourceData != null ? optionalSourceData : GetSourceData();
			
			if (sd.PlaylistList.NumItems() > 0)
			{
				sd.PlaylistList.SetPlaylistData (null);
			}
		}
		
		/// <summary>
		/// Clears then reloads the song list from the given array, using the same source-data
		/// choice as ClearSongList.
		/// </summary>
		void RepopulateSongList (Song[] songs, SourceData optionalSourceData = null)
		{
			SourceData sd = optionalSourceData != null ? optionalSourceData : GetSourceData();
			ClearSongList(optionalSourceData);
			sd.SongList.SetSongData (songs);
		}
		
		void RepopulatePlaylistList (Playlist[] playlists, SourceData optionalSourceData = null)
		{	
			ClearPlaylistList (optionalSourceData);
			SourceData sd = optionalSourceData != null ? optionalSourceData : GetSourceData();
			sd.PlaylistList.SetPlaylistData (playlists);
		}
	
	#endregion
	
	#region State Management (Opening / Closing)

	public void OpenMusicPlayer (bool confirmationMode = false)
	{
		OpenWindow();
	}
	
	/// <summary>
	/// Saves the open flag, posts an analytics event with the current scene type, activates the
	/// object (which runs OnEnable), fetches the Focusable if Awake did not find one, registers it
	/// and re-notifies listeners of the current song.
	/// </summary>
	void OpenWindow ()
	{
		BeatniksDebugMgr.Log ("Open music player window");
		
		SaveData.Instance.GetPrivateData().GetLocalData().SetValue("music_player_open", true);

		Dictionary<string, object> eventParams = new Dictionary<string, object>();
		eventParams["origin_point"] = SceneMgr.Instance.GetCurrentSceneType(); 
		Analytics.Instance.PostEvent ("open_music_player", eventParams);
		
		gameObject.SetActive(true);
		
		if (_focusable == null)
		{
			_focusable = this.gameObject.GetComponent<Focusable>();
		}
		
		FocusMgr.Instance.RegisterFocusable(_focusable);
		
		EnsureSongSelected();
	}
	
	/// <summary>
	/// Focus is released before the object is deactivated, and deactivation runs OnDisable, which
	/// clears the player-open flag and the minigame pauser.
	/// </summary>
	void CloseWindow ()
	{
		SaveData.Instance.GetPrivateData().GetLocalData().SetValue("music_player_open", false);
		
		if (_requireConfirmationMode)
		{
			_requireConfirmationMode = false;
			MasterMusicPlayer.Instance.Stop ();
		}
		
		FocusMgr.Instance.UnregisterFocusable(_focusable);
		Cleanup();
		
		gameObject.SetActive(false);

		HUDMgr.Instance.toastRoot.RemoveBlocker (gameObject);
	}
	
	/// <summary>
	/// Listeners are told of the cancel before the window closes.
	/// </summary>
	public void CancelButtonPressed ()
	{
		if (OnWindowCanceled != null)
		{
			OnWindowCanceled(this, new EventArgs());
		}
		
		CloseWindow ();
	}
	
	/// <summary>
	/// Without a current song nothing happens and the window stays open.
	/// </summary>
	public void OnConfirmSelectionPressed ()
	{
		if (MasterMusicPlayer.Instance.GetCurrentSong() != null)
		{
			if (OnSongSelectionConfirmed != null)
			{
				OnSongSelectionConfirmed (this, new SelectedSongEventArgs (MasterMusicPlayer.Instance.GetCurrentSong(), _curPlaylist));
			}
			
			CloseWindow ();
		}
	}
	
	/// <summary>
	/// Saving the flag and rerunning the login-status refresh swaps the setup help panel for the
	/// troubleshooting one at once.
	/// </summary>
	public void StreamingSetupPressed()
	{
		SaveData.Instance.GetPrivateData().GetLocalData().SetValue("has_viewed_streaming_helpshift", true);
		Instance_OnLoginStatusChanged(null, null);
	}
	
	public void HelpshiftGeneralHelp()
	{
		BeatniksHelpshiftMgr.Instance.ShowFAQSection(23); // general help
	}
	
	public void HelpshiftSetUp()
	{
		BeatniksHelpshiftMgr.Instance.ShowSingleFAQ(42); // set up help
	}
	
	public void HelpshiftTroubleshoot()
	{
		BeatniksHelpshiftMgr.Instance.ShowSingleFAQ(41); // troubleshoot help
	}

	void Cleanup () 
	{	
	}
	
	/// <summary>
	/// The body is shown only when both b and showBody are true, so showBody false shows just the
	/// header.
	/// </summary>
	void SetTextMessageShowing (bool b, bool showBody = true)
	{
		MessageTextHeader.gameObject.SetActive (b);
		MessageTextBody.gameObject.SetActive (showBody ? b : false);
	}
	
	/// <summary>
	/// Refresh makes the label show the text for the new token.
	/// </summary>
	void SetMessageTextHeaderToken (string token)
	{
		MessageTextHeader.token = token;
		MessageTextHeader.Refresh ();
	}
	
	void SetMessageTextBodyToken (string token)
	{
		MessageTextBody.token = token;
		MessageTextBody.Refresh ();
	}
	
	#endregion
	
	/// <summary>
	/// Returns the playlist chosen in this window, which is not necessarily the shared player's
	/// current playlist.
	/// </summary>
	public Playlist GetCurrentPlaylist ()
	{
		return _curPlaylist;
	}
	
	/// <summary>
	/// Only the kPaused state counts; preparing or stopped players report false.
	/// </summary>
	public bool IsPaused ()
	{
		return MasterMusicPlayer.Instance.GetPlaybackState () == PlaybackState.kPaused;
	}
}
