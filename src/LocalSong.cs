using UnityEngine;

[System.Serializable]
public class LocalSong : Song
{
	protected long id;
	protected string path;
	protected bool isBuiltIn;
	
	public LocalSong(string title, string artist, string album, string genre, float duration, int year, long id, string path, bool builtIn) : base(title, artist, album, genre, duration, year)
	{
		this.id = id;
		this.path = path;
		isBuiltIn = builtIn;
	}

	// A song is always considered a playlist with one song.
	public LocalPlaylist MakeLocalPlaylist()
	{
		return new LocalPlaylist(new LocalSong[]{this});
	}
	
	public override Playlist MakePlaylist()
	{
		return MakeLocalPlaylist();
	}
	
	// Prepare the player for playing the selected song.
	public override void PrepareForMusicPlayer(MusicPlayer mp)
	{
		mp.Prepare(this);
	}
	
	public bool IsBuiltIn()
	{
		return isBuiltIn;
	}
	
	public long GetID()
	{
		return id;
	}
	
	public string GetPath()
	{
		return path;
	}
}
