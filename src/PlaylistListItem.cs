/*
 * A row in an infinite list that shows one Playlist's name and song count and mirrors whether that
 * playlist is the one playing. UpdateWithData binds the row to its data. Start subscribes to
 * NewMusicPlayerUI's new-song and pause events, which keep the row's toggle and playing-bars
 * animation in step, and OnDestroy unsubscribes. Clicking a row whose toggle is on starts its
 * playlist when it is not already current.
 */
using UnityEngine;

public class PlaylistListItem : InfiniteItemBehavior
{
    public UILabel NameLabel = null;
    public UILabel SongCountLabel = null;
    public Animator playingBars = null;
    public string NoPlaylistNameToken = "musicplayer_no_playlist_name";
    public string SongsToken = "musicplayer_word_for_song";

    private UIToggle _toggle = null;
    private Playlist _playlist = null;
    
    public override void UpdateWithData(object data)
    {
        // Data that is not a Playlist leaves the row unchanged.
        Playlist d = data as Playlist;
        
        if (d != null)
        {
            _playlist = d;

            if (NameLabel != null)
            {
                string playlistName = d.Name;
                // An empty name shows the localized placeholder text inside angle brackets.
                NameLabel.text = playlistName.Length > 0 ? playlistName : "<" + TextDataMgr.Instance.GetString(NoPlaylistNameToken) + ">";
            }

            if (SongCountLabel != null)
            {
                int numSongs = d.GetNumSongs();
                SongCountLabel.text = numSongs.ToString() + " " + TextDataMgr.Instance.GetString(SongsToken);
            }

            // Tells each label's UITextClip that its text changed.
            NameLabel.GetComponent<UITextClip>().OnLabelDataUpdated();
            SongCountLabel.GetComponent<UITextClip>().OnLabelDataUpdated();
            
            Playlist currentPlaylist = NewMusicPlayerUI.Instance.GetCurrentPlaylist();
            Playlist playlistForDatum = GetPlaylist();

            // Selection follows the playlist that NewMusicPlayerUI reports as current; the playing
            // bars stop (speed 0) while it reports paused.
            if (currentPlaylist == playlistForDatum)
            {
                EnsureSelected();
            }
            else
            {
                Deselect();
            }
            // Update playing bars animation.
            playingBars.speed = NewMusicPlayerUI.Instance.IsPaused()?0:1;
        }
    }

    /// <summary>
    /// The row counts as visible when it has a panel and at least one of its two labels is visible
    /// in it.
    /// </summary>
    public override bool verifyVisibility()
    {
        // If we don't have a panel set, bail.
        if (panel == null)
        {
            return false;
        }

        // If neither label is visible, bail.
        if (!panel.IsVisible(NameLabel) && !panel.IsVisible(SongCountLabel))
        {
            return false;
        }
        
        return true;
    }

    protected override void OnClick()
    {
        base.OnClick();
        OnSelected();
    }

    protected override void OnDrag(Vector2 delta)
    {
        base.OnDrag(delta);
    }

    protected override void OnPress(bool isDown)
    {
        base.OnPress(isDown);
    }

    private void Awake()
    {
        // The toggle is looked up in Awake, so it is available before Start runs.
        _toggle = gameObject.GetComponent<UIToggle>();
    }

    public override void Start()
    {
        base.Start();

        NewMusicPlayerUI.Instance.OnNewSongPlaying += OnNewSongPlaying;
        NewMusicPlayerUI.Instance.OnSongPauseStatusChanged += OnSongPauseStatusChanged;

        if (GetPlaylist() != null)
        {
            // At start, the current playlist is read from MasterMusicPlayer rather than
            // NewMusicPlayerUI.
            if (MasterMusicPlayer.Instance.GetCurrentPlaylist() == GetPlaylist())
            {
                EnsureSelected();
            }
        }
    }
    private void OnDestroy()
    {
        // The Unity object check skips unsubscribing once the player UI singleton is gone.
        if (NewMusicPlayerUI.Instance) {
            NewMusicPlayerUI.Instance.OnNewSongPlaying -= OnNewSongPlaying;
        }
        if (NewMusicPlayerUI.Instance) {
            NewMusicPlayerUI.Instance.OnSongPauseStatusChanged -= OnSongPauseStatusChanged;
        }
    }

    private void OnNewSongPlaying(object sender, NewMusicPlayerUI.SelectedSongEventArgs e)
    {
        // For the reported playlist, the bars are set to speed 1 when not paused, and a paused
        // event leaves their speed as it is; every other row is deselected with its bars at speed
        // 1.
        if (e.SelectedPlaylist == GetPlaylist())
        {
            EnsureSelected();
            if (!e.paused)
                playingBars.speed = e.paused?0:1;
        }
        else
        {
            Deselect();
            playingBars.speed = 1f;
        }
    }

    private void OnSongPauseStatusChanged(object sender, NewMusicPlayerUI.SelectedSongEventArgs e)
    {
        if (e.SelectedPlaylist == GetPlaylist())
        {
            if (e.paused)
            {
                playingBars.speed = 0f;
            }
            else
            {
                playingBars.speed = 1f;
            }
        }
    }

    public Playlist GetPlaylist()
    {
        return _playlist;
    }

    public void EnsureSelected()
    {
        if (_toggle == null)
        {
            return;
        }
        
        if (!_toggle.value)
        {
            _toggle.value = true;
        }
    }

    public void Deselect()
    {
        if (_toggle == null)
        {
            return;
        }

        if (_toggle.value)
        {
            _toggle.Set(false);
        }
    }

    public UIToggle GetToggle()
    {
        return _toggle;
    }

    public void OnSelected()
    {
        if (MasterMusicPlayer.Instance == null)
        {
            return;
        }
        
        // Acts only when the click left the toggle on and this playlist is not already current, so
        // clicking the playing row does nothing; ReshufflePlaylist receives no song and this
        // playlist.
        if (_toggle && _toggle.value && MasterMusicPlayer.Instance.GetCurrentPlaylist() != GetPlaylist())
        {
            HUDMgr.Instance.PlayClickOn();

            // Play this playlist.
            NewMusicPlayerUI.Instance.ReshufflePlaylist(null, _playlist);
        }
    }
}
