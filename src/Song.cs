/*
 * Holds a track's metadata (title, artist, album, genre, duration in seconds, year) behind plain
 * getters and setters, and writes and reads it as a versioned binary record through the
 * SerializableData helpers. Save and Load must keep the same field order, since the stream carries
 * no field names. The genre bucket is looked up from GenreDataMgr on first request and kept
 * afterwards.
 */
using UnityEngine;
using System.IO;

public class Song : SerializableData
{
	private const int VERSION = 2;

	//metadata
	protected string title;
	protected string artist;
	protected string album;
	protected string genre;
	protected float duration;
	protected int year;

	/// <summary>
	/// Empty means not yet looked up; GetGenreBucket fills it on first call.
	/// </summary>
	private string genreBucket = string.Empty;

	public Song()
	{
		title = string.Empty;
		artist = string.Empty;
		album = string.Empty;
		genre = string.Empty;
		duration = 0;
		year = 0;
	}

	public Song(string title, string artist, string album, string genre, float duration, int year)
	{
		this.title = title;
		this.artist = artist;
		this.album = album;
		this.genre = genre;
		this.duration = duration;
		this.year = year;
	}

	public string GetTitle()
	{ 
		return title;
	}
	
	public string GetArtist()
	{ 
		return artist;
	}
	
	public string GetAlbum()
	{ 
		return album;
	}
	
	public string GetGenre()
	{ 
		return genre;
	}
	
	public float GetDurationSeconds()
	{ 
		return duration; 
	}
	
	public int GetYear()
	{ 
		return year;
	}

	public void SetTitle(string title)
	{ 
		this.title = title;
	}

	public void SetArtist(string artist)
	{ 
		this.artist = artist;
	}

	public void SetAlbum(string album)
	{ 
		this.album = album;
	}
	
	public void SetGenre(string genre)
	{ 
		this.genre = genre;
	}

	public void SetDurationSeconds(float duration)
	{ 
		this.duration = duration;
	}

	public void SetYear(int year)
	{ 
		this.year = year; 
	}

	// A song of no playable kind makes no playlist and prepares nothing; LocalSong overrides both.
	public virtual Playlist MakePlaylist() { return null; }

	public virtual void PrepareForMusicPlayer(MusicPlayer mp) { }

	public string GetGenreBucket()
	{
		// If GenreDataMgr returns an empty string the cache stays empty, so the lookup repeats on
		// the next call.
		if (genreBucket == string.Empty)
		{
			genreBucket = GenreDataMgr.Instance.GetGenreBucket(genre);
		}
		return genreBucket;
	}

	public override void Save(BinaryWriter s)
	{
		// Version goes first so Load can check it before reading any field.
		SerializeInt( s, VERSION );
		SerializeString( s, title );
		SerializeString( s, artist );
		SerializeString( s, album );
		SerializeString( s, genre );
		SerializeFloat( s, duration );
		SerializeInt( s, year );
	}

	public override void Load(BinaryReader s)
	{
		int version = DeserializeInt( s );
		// Called with VERSION for both of its range arguments, before any field is read.
		CheckVersion( version, VERSION, VERSION, "Song" );
		title = DeserializeString( s );
		artist = DeserializeString( s );
		album = DeserializeString( s );
		genre = DeserializeString( s );
		duration = DeserializeFloat( s );
		year = DeserializeInt( s );
	}
}
