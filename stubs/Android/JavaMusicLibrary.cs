// Stand-in for the game's Java music library (Android's media store): the audio files under the folder named by the setting MUSIC_DIR, their tags from index.txt beside them (or the file name), and the .m3u playlists there, walked through cursors.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Android {
	public class JavaMusicLibrary {
		public class Song {
			public long Id;
			public string Path, Title, Artist, Album, Genre;
			public int Year;
			public float DurationSeconds;
		}

		public class Playlist {
			public long Id;
			public string Name;
			public List<long> SongIds = new List<long>();
		}

		static readonly string[] audioExtensions = { ".mp3", ".wav", ".ogg", ".m4a", ".aac", ".flac" };

		// index.txt, one line a file, tab-separated: relative path, title, artist, album, genre, year ('#' starts a comment).
		public const string IndexFile = "index.txt";

		List<Song> songs;
		int songPos;
		List<Playlist> playlists;
		int playlistPos;
		List<long> playlistSongs;
		int playlistSongPos;

		public static string Folder { get { return Environment.GetEnvironmentVariable("MUSIC_DIR"); } }

		// The library as the media store lists it now; empty without a folder.
		public List<Song> Songs { get { return Scan(out _) ?? new List<Song>(); } }
		public List<Playlist> Playlists { get { List<Playlist> p; Scan(out p); return p ?? new List<Playlist>(); } }

		internal Song Find(long id) { return Songs.FirstOrDefault(s => s.Id == id); }

		// Songs get ids 1..n in the order of their paths, playlists 1..m in the order of their names.
		static List<Song> Scan(out List<Playlist> playlists) {
			playlists = null;
			string dir = Folder;
			if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir)) return null;
			dir = Path.GetFullPath(dir);
			var index = new Dictionary<string, string[]>();
			string indexPath = Path.Combine(dir, IndexFile);
			if (File.Exists(indexPath))
				foreach (string line in File.ReadAllLines(indexPath)) {
					if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
					string[] f = line.Split('\t');
					index[Normalize(f[0].Trim())] = f;
				}
			var songs = new List<Song>();
			var files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
				.Where(f => audioExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
				.Select(f => Normalize(Path.GetRelativePath(dir, f))).OrderBy(f => f, StringComparer.Ordinal).ToList();
			// Ids come only from each song's place in the path order of the current scan, so
			// adding or removing a file renumbers every song after it. Android's media store ids
			// are instead database row ids that stay with a file across queries.
			foreach (string rel in files) {
				var song = new Song { Id = songs.Count + 1, Path = Path.Combine(dir, rel), Album = string.Empty, Genre = string.Empty };
				string name = Path.GetFileNameWithoutExtension(rel);
				int dash = name.IndexOf(" - ", StringComparison.Ordinal);
				song.Artist = dash > 0 ? name.Substring(0, dash).Trim() : string.Empty;
				song.Title = dash > 0 ? name.Substring(dash + 3).Trim() : name;
				if (index.TryGetValue(rel, out string[] f)) {
					if (f.Length > 1 && f[1].Length > 0) song.Title = f[1];
					if (f.Length > 2) song.Artist = f[2];
					if (f.Length > 3) song.Album = f[3];
					if (f.Length > 4) song.Genre = f[4];
					if (f.Length > 5) int.TryParse(f[5].Trim(), out song.Year);
				}
				song.DurationSeconds = DurationSeconds(song.Path);
				songs.Add(song);
			}
			playlists = new List<Playlist>();
			foreach (string m3u in Directory.GetFiles(dir, "*.m3u").OrderBy(f => f, StringComparer.Ordinal)) {
				var list = new Playlist { Id = playlists.Count + 1, Name = Path.GetFileNameWithoutExtension(m3u) };
				foreach (string line in File.ReadAllLines(m3u)) {
					string entry = line.Trim();
					if (entry.Length == 0 || entry.StartsWith("#")) continue;
					string rel = Normalize(Path.IsPathRooted(entry) ? Path.GetRelativePath(dir, entry) : entry);
					int i = files.IndexOf(rel);
					if (i >= 0) list.SongIds.Add(songs[i].Id);
				}
				playlists.Add(list);
			}
			return songs;
		}

		static string Normalize(string path) {
			path = path.Replace('\\', '/');
			while (path.StartsWith("./")) path = path.Substring(2);
			return path;
		}

		// WAV: from its header; MP3: from the size and the first frame's bitrate; other files: the size at 128 kbit/s.
		// 0 for a file that does not start as its format does: it does not decode.
		internal static float DurationSeconds(string path) {
			try {
				long length = new FileInfo(path).Length;
				byte[] b = new byte[Math.Min(length, 256 * 1024)];
				using (FileStream f = File.OpenRead(path)) f.ReadExactly(b, 0, b.Length);
				string ext = Path.GetExtension(path).ToLowerInvariant();
				if (ext == ".wav") {
					if (b.Length < 12 || Tag(b, 0) != "RIFF" || Tag(b, 8) != "WAVE") return 0f;
					int byteRate = 0;
					for (int at = 12; at + 8 <= b.Length;) {
						int size = BitConverter.ToInt32(b, at + 4);
						if (size < 0) break;
						if (Tag(b, at) == "fmt " && at + 20 <= b.Length) byteRate = BitConverter.ToInt32(b, at + 16);
						if (Tag(b, at) == "data" && byteRate > 0) return (float)Math.Min(size, length - at - 8) / byteRate;
						at += 8 + size + (size & 1);
					}
					return 0f;
				}
				int start = 0, bitrate = 128000;
				if (ext == ".mp3") {
					bitrate = 0;
					if (b.Length > 10 && Tag(b, 0).StartsWith("ID3")) start = 10 + ((b[6] & 0x7f) << 21 | (b[7] & 0x7f) << 14 | (b[8] & 0x7f) << 7 | (b[9] & 0x7f));
					for (int i = start; i + 2 < b.Length; i++) {
						if (b[i] != 0xFF || (b[i + 1] & 0xE0) != 0xE0) continue;
						bool mpeg1 = (b[i + 1] & 0x18) == 0x18;
						int rate = (mpeg1 ? Mpeg1Layer3 : Mpeg2Layer3)[b[i + 2] >> 4];
						if (rate > 0 && (b[i + 1] & 0x06) == 0x02) { bitrate = rate * 1000; start = i; break; }
					}
				}
				else if (!Starts(b, ext)) return 0f;
				return bitrate == 0 ? 0f : (float)Math.Max(0, length - start) * 8 / bitrate;
			}
			catch (IOException) { return 0f; }
		}

		static readonly int[] Mpeg1Layer3 = { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320, 0 };
		static readonly int[] Mpeg2Layer3 = { 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160, 0 };

		// The signature that a file of the other formats starts with (AAC: an ADTS frame or ADIF).
		static bool Starts(byte[] b, string ext) {
			switch (ext) {
				case ".ogg": return Tag(b, 0) == "OggS";
				case ".flac": return Tag(b, 0) == "fLaC";
				case ".m4a": return Tag(b, 4) == "ftyp";
				default: return b.Length > 1 && b[0] == 0xFF && (b[1] & 0xF6) == 0xF0 || Tag(b, 0) == "ADIF";
			}
		}

		static string Tag(byte[] b, int at) { return at + 4 <= b.Length ? System.Text.Encoding.ASCII.GetString(b, at, 4) : string.Empty; }

		// The songs cursor: null without a library; moveToFirst/moveToNext say whether a row is there.
		[JavaMethod] internal void createCursor() { songs = Scan(out _); songPos = -1; }
		[JavaMethod] internal bool isCursorNull() { return songs == null; }
		[JavaMethod] internal bool moveToFirst() { songPos = 0; return songs != null && songs.Count > 0; }
		[JavaMethod] internal bool moveToNext() { songPos++; return songs != null && songPos < songs.Count; }
		[JavaMethod] internal void closeCursor() { songs = null; }
		[JavaMethod] internal string getEntryTitle() { return songs[songPos].Title; }
		[JavaMethod] internal string getEntryArtist() { return songs[songPos].Artist; }
		[JavaMethod] internal string getEntryAlbum() { return songs[songPos].Album; }
		[JavaMethod] internal string getEntryGenre() { return songs[songPos].Genre; }
		[JavaMethod] internal string getEntryPath() { return songs[songPos].Path; }
		[JavaMethod] internal long getEntryId() { return songs[songPos].Id; }
		[JavaMethod] internal float getEntryDurationSeconds() { return songs[songPos].DurationSeconds; }
		[JavaMethod] internal int getEntryYear() { return songs[songPos].Year; }

		[JavaMethod] internal void createPlaylistCursor() { Scan(out playlists); playlistPos = -1; }
		[JavaMethod] internal bool isPlaylistCursorNull() { return playlists == null; }
		[JavaMethod] internal bool moveToFirstPlaylist() { playlistPos = 0; return playlists != null && playlists.Count > 0; }
		[JavaMethod] internal bool moveToNextPlaylist() { playlistPos++; return playlists != null && playlistPos < playlists.Count; }
		[JavaMethod] internal string getPlaylistEntryName() { return playlists[playlistPos].Name; }
		[JavaMethod] internal long getPlaylistEntryId() { return playlists[playlistPos].Id; }
		[JavaMethod] internal void closePlaylistCursor() { playlists = null; }

		// The songs of one playlist: null for an unknown playlist.
		[JavaMethod] internal void createCursorForPlaylistSongs(long playlistId) {
			playlistSongs = Playlists.FirstOrDefault(p => p.Id == playlistId)?.SongIds;
			playlistSongPos = -1;
		}
		[JavaMethod] internal bool isPlaylistSongsCursorNull() { return playlistSongs == null; }
		[JavaMethod] internal bool moveToFirstPlaylistSong() { playlistSongPos = 0; return playlistSongs != null && playlistSongs.Count > 0; }
		[JavaMethod] internal bool moveToNextPlaylistSong() { playlistSongPos++; return playlistSongs != null && playlistSongPos < playlistSongs.Count; }
		[JavaMethod] internal long getPlaylistSongEntryId() { return playlistSongs[playlistSongPos]; }
	}
}
