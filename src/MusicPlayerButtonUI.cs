/*
 * Toggles a playing effect to follow the master music player's playback state, listening to its
 * change event from Start until destroyed.
 */
using UnityEngine;

public class MusicPlayerButtonUI : MonoBehaviour
{
	public GameObject musicPlayingEffect;
	// Use this for initialization
	void Start () 
	{
		MasterMusicPlayer.Instance.OnPlaybackStateChanged += Instance_OnPlaybackStateChanged;
		// Applies the current state once at start, passing it as both values, so the effect is
		// right before any change event fires.
		Instance_OnPlaybackStateChanged(null, new MusicPlayer.PlaybackStateEventArgs( MasterMusicPlayer.Instance.GetPlaybackState(), MasterMusicPlayer.Instance.GetPlaybackState()));
	}

	void OnDestroy()
	{
		// Skips unsubscribing when the player has already been destroyed.
		if (MasterMusicPlayer.Instance)
		{
			MasterMusicPlayer.Instance.OnPlaybackStateChanged -= Instance_OnPlaybackStateChanged;
		}
	}

	void Instance_OnPlaybackStateChanged (MusicPlayer sender, MusicPlayer.PlaybackStateEventArgs e)
	{
		// Playing, preparing and prepared all show the effect; any other state hides it.
		switch(e.playbackState)
		{
			case PlaybackState.kPlaying:
				musicPlayingEffect.SetActive(true);
				break;
			case PlaybackState.kPreparing:
				musicPlayingEffect.SetActive(true);
				break;
			case PlaybackState.kPrepared:
				musicPlayingEffect.SetActive(true);
				break;
			default:
				musicPlayingEffect.SetActive(false);
				break;
		}
	}
}
