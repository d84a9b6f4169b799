using UnityEngine;

// Handles whether someone has tapped a button and manages the music player
public class InitialDetermination : MonoBehaviour
{
	public BeatnikSongPlayer beatnikSongPlayer;

	// Shares who the oddio pressed
	public delegate void ButtonSelected( object sender, CreationButton pressed );
	public ButtonSelected OnButtonSelected;

	// Communicate to the beatnikCreator when our music has stopped
	public delegate void MusicStop();
	public MusicStop OnMusicStop;

	public void SwitchTrack( string trackName, string clipName, CreationButton button )
	{
		// Set the named track to the desired state and play it again
        beatnikSongPlayer.AssignTrack(trackName, clipName);
        beatnikSongPlayer.PlayTrack(trackName);
		if( OnButtonSelected != null ) OnButtonSelected( this, button );
	}

	public void Stop()
	{
		beatnikSongPlayer.Stop();

		if( OnMusicStop != null ) OnMusicStop();
	}
}
