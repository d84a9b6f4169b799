/*
 * Wraps a caller's LocalSong array, stored without copying, as a playlist; playing it calls the
 * player's LocalPlaylist overload.
 */
using UnityEngine;

public class LocalPlaylist : Playlist {
	private LocalSong[] songs;

	public LocalPlaylist(LocalSong[] playlistSongs){
		songs = playlistSongs;
	}

	public override int GetNumSongs(){
		return songs.Length;
	}

	public override Song GetSong(int i){
		return songs[i];
	}

	public LocalSong GetLocalSong(int i){
		return songs[i];
	}

	public override void PlayForMusicPlayer(MusicPlayer mp){
		mp.Play(this);
	}
}
