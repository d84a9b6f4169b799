/*
 * Abstract base that holds the playback state and the two events every player raises. Play and
 * Prepare for plain Song and Playlist use double dispatch: the Song or Playlist calls back into
 * the typed overloads, which by default do nothing. SetPlaybackState raises OnPlaybackStateChanged
 * only when the state actually changes. When the app pauses, the base saves the playlist, index
 * and position. GetTimePlayedOutOfApp later adds up how much of that playlist has played.
 */
using UnityEngine;

public abstract class MusicPlayer : MonoBehaviour {
	public class PlaybackStateEventArgs : System.EventArgs
	{
		public PlaybackState playbackState;
		public PlaybackState previousState;
		
		public PlaybackStateEventArgs(PlaybackState playbackState, PlaybackState previousState): base() 
		{
			this.playbackState = playbackState;
			this.previousState = previousState;
		}
	}
	public delegate void PlaybackStateHandler(MusicPlayer sender, PlaybackStateEventArgs e);
	public event PlaybackStateHandler OnPlaybackStateChanged;

	public class SongFinishedEventArgs : System.EventArgs
	{
		public Song song;
		
		public SongFinishedEventArgs(Song song): base() 
		{
			this.song = song;
		}
	}
	public delegate void SongFinishedHandler(MusicPlayer sender, SongFinishedEventArgs e);
	public event SongFinishedHandler OnSongFinished;
	
	private PlaybackState playbackState;

	protected MusicPlayer(){
	}

	// Play the selected song or playlist.

	public void Play(Playlist p)
	{
		p.PlayForMusicPlayer(this);
	}

	// Stop playing the previously selected song or playlist.
	public abstract void Stop();

	// Pause playback.
	public abstract void Pause();

	// Resume (unpause) playback.
	public abstract void Resume();

	// Prepare the player for playing the selected song.

	public void Prepare(Song s)
	{
		s.PrepareForMusicPlayer(this);
	}
	
	/// <summary>
	/// Empty defaults: a player that does not override one of these ignores that song type.
	/// </summary>
	public virtual void Play(LocalPlaylist p)
	{
	}
	
	public virtual void Prepare(LocalSong s)
	{
	}
	
	public virtual void Prepare(RhapsodySong s)
	{
	}
	
	public void Play(Song s)
	{
		Playlist p = s.MakePlaylist();
		Play(p);
	}

	public abstract void Seek(float seconds);
	
	public bool IsPlaying()
	{
		return playbackState == PlaybackState.kPlaying ||
			playbackState == PlaybackState.kPrepared ||
				playbackState == PlaybackState.kPreparing;
	}
	
	public PlaybackState GetPlaybackState()
	{
		return playbackState;
	}
	
	protected void SetPlaybackState(PlaybackState state)
	{
		// Setting the current state again raises nothing.
		if (playbackState != state)
		{
			PlaybackState oldState = playbackState;
			playbackState = state;
			if (OnPlaybackStateChanged != null)
				OnPlaybackStateChanged(this, new PlaybackStateEventArgs(playbackState, oldState));
		}
	}
	
	protected void SongFinished(Song s)
	{
		if (OnSongFinished != null)
			OnSongFinished(this, new SongFinishedEventArgs(s));
	}
	
	public abstract Song GetCurrentSong();
	public abstract float GetSongTime();
	public abstract float GetSongDuration();
	
	/// <summary>
	/// Saved when the app pauses; null means nothing was playing.
	/// </summary>
	private Playlist outOfAppPlaylist;
	private int outOfAppIdx;
	private float outOfAppTime;
	
	private void OnApplicationPause(bool isPaused)
	{
		if(!isPaused)
			return;
		
		BeatniksDebugMgr.Log("music player pause", 0);
		if (IsPlaying())
		{
			outOfAppPlaylist = GetCurrentPlaylist();
			outOfAppIdx = GetCurrentPlaylistIdx();
			outOfAppTime = GetSongTime();
		}
		else
		{
			outOfAppPlaylist = null;
		}
	}
	
	public virtual float GetTimePlayedOutOfApp()
	{
		BeatniksDebugMgr.Log("getting time...", 0);
		if (outOfAppPlaylist == null) return 0.0f;
		
		BeatniksDebugMgr.Log("passed null check", 0);
		int curPlaylistIdx = GetCurrentPlaylistIdx();
		float curSongTime = GetSongTime();
		
		// An index of -1 means the playlist finished, so every remaining song counts in full.
		if (curPlaylistIdx == -1)
			curPlaylistIdx = outOfAppPlaylist.GetNumSongs();
		
		float sum = 0.0f;
		// Example: paused 50 s into a 180 s song 2, now 20 s into song 4, gives 130 + duration of
		// song 3 + 20.
		for (int i = outOfAppIdx; i <= curPlaylistIdx; ++i)
		{
			if (i >= outOfAppPlaylist.GetNumSongs())
				break;
			
			float duration = outOfAppPlaylist.GetSong(i).GetDurationSeconds();
			if (i == outOfAppIdx && i == curPlaylistIdx)
			{
				sum += curSongTime - outOfAppTime;
			}
			else if (i == outOfAppIdx)
			{
				sum += duration - outOfAppTime;
			}
			else if (i == curPlaylistIdx)
			{
				sum += curSongTime;
			}
			else
			{
				sum += duration;
			}
		}
		
		// Clears the saved state, so a second call returns 0 until the next pause.
		outOfAppPlaylist = null;
		return sum;
	}

	public abstract int GetCurrentPlaylistIdx();
	public abstract Playlist GetCurrentPlaylist();

	public abstract void NextSong();
	public abstract void PreviousSong();
}
