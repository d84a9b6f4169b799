/// <summary>
/// A named list of songs. Each kind of playlist sends itself to the matching typed
/// MusicPlayer.Play overload through PlayForMusicPlayer.
/// </summary>
public abstract class Playlist
{
	private string name = string.Empty;

	/// <summary>
	/// Never null: list rows and the name sort read Length and CompareTo on it.
	/// </summary>
	public string Name
	{
		get { return name; }
		set { name = value ?? string.Empty; }
	}

	protected Playlist()
	{
	}

	public abstract int GetNumSongs();

	public abstract Song GetSong(int i);

	public abstract void PlayForMusicPlayer(MusicPlayer mp);
}
