/*
 * A row in an infinite list that shows one Song's title and artist and tracks whether that song is
 * the one MasterMusicPlayer is playing. UpdateWithData binds the row. Start looks up the toggle
 * and subscribes to NewMusicPlayerUI's new-song and pause events, which keep the toggle and
 * playing-bars animation in step, and OnDestroy unsubscribes. Clicking a row whose toggle is on
 * plays its song when it is not already current.
 */
using UnityEngine;

public class SongListItem : InfiniteItemBehavior
{
    public UILabel TitleLabel = null;
    public UILabel ArtistLabel = null;
    public Animator playingBars = null;

    public string UnknownTitleToken = "songlist_unknown_title";
    public string UnknownArtistToken = "songlist_unknown_artist";

    private UIToggle _toggle = null;
    private Song _song = null;


    public override void UpdateWithData(object data)
    {
        Song song = data as Song;
        if (song != null)
        {
            _song = song;

            if (TitleLabel != null)
            {
                string title = _song.GetTitle();
                // A null title counts as empty, which shows the localized unknown-title
                // placeholder in angle brackets.
                if (title == null)
                {
                    title = string.Empty;
                }
                TitleLabel.text = title.Length > 0 ? title : "<" + TextDataMgr.Instance.GetString(UnknownTitleToken) + ">";
            }

            if (ArtistLabel != null)
            {
                string artist = _song.GetArtist();
                if (artist == null)
                {
                    artist = string.Empty;
                }
                ArtistLabel.text = artist.Length > 0 ? artist : "<" + TextDataMgr.Instance.GetString(UnknownArtistToken) + ">";
            }

            TitleLabel.GetComponent<UITextClip>().OnLabelDataUpdated();
            ArtistLabel.GetComponent<UITextClip>().OnLabelDataUpdated();

            // Selection follows MasterMusicPlayer's current song, while the bars stop (speed 0)
            // when NewMusicPlayerUI reports paused.
            if (MasterMusicPlayer.Instance.GetCurrentSong() == GetSong())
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
    /// The row counts as visible when a panel is set and either label is visible in it.
    /// </summary>
    public override bool verifyVisibility()
    {
        // If we don't have a panel set, bail.
        if (panel == null)
        {
            return false;
        }

        // If neither label is visible, bail.
        if (!panel.IsVisible(TitleLabel) && !panel.IsVisible(ArtistLabel))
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

    public override void Start()
    {
        base.Start();
        // The toggle is fetched only here, so EnsureSelected and Deselect called before Start
        // return without effect.
        _toggle = gameObject.GetComponent<UIToggle>();

        NewMusicPlayerUI.Instance.OnNewSongPlaying += OnNewSongPlaying;
        NewMusicPlayerUI.Instance.OnSongPauseStatusChanged += OnSongPauseStatusChanged;

        // Covers data bound before Start, when the toggle was not yet available to select.
        if (_song != null)
        {
            if (MasterMusicPlayer.Instance.GetCurrentSong() == _song)
            {
                EnsureSelected();
            }
        }
    }
    private void OnDestroy()
    {
        // Skips unsubscribing when the player UI singleton is already destroyed.
        if (NewMusicPlayerUI.Instance) {
            NewMusicPlayerUI.Instance.OnNewSongPlaying -= OnNewSongPlaying;
        }
        if (NewMusicPlayerUI.Instance) {
            NewMusicPlayerUI.Instance.OnSongPauseStatusChanged -= OnSongPauseStatusChanged;
        }
    }

    private void OnNewSongPlaying(object sender, NewMusicPlayerUI.SelectedSongEventArgs e)
    {
        if (e.SelectedSong == GetSong())
        {
            EnsureSelected();
            // The row of the new song turns its toggle on, with its bars stopped if playback
            // starts paused; other rows are deselected with their bars at speed 1.
            playingBars.speed = e.paused?0f:1f;
        }
        else
        {
            Deselect();
            playingBars.speed = 1f;
        }
    }

    private void OnSongPauseStatusChanged(object sender, NewMusicPlayerUI.SelectedSongEventArgs e)
    {
        // Pause changes affect only the row of the reported song.
        if (e.SelectedSong == GetSong())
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

    public Song GetSong()
    {
        return _song;
    }

    public void EnsureSelected()
    {
        if (_toggle == null)
        {
            return;
        }
        if (!_toggle.value)
        {
            _toggle.Set(true);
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
        
        // Acts only when the click left the toggle on and the song differs from the current one;
        // ReshufflePlaylist receives this song and no playlist.
        if (_toggle && _toggle.value && MasterMusicPlayer.Instance.GetCurrentSong() != GetSong())
        {
            HUDMgr.Instance.PlayClickOn();

            // Play this song.
            NewMusicPlayerUI.Instance.ReshufflePlaylist(_song, null);
        }
    }
}
