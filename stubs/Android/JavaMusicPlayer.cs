// Stand-in for the game's Java music player (Android's MediaPlayer behind it): plays library songs by id or files by path, alone or as a playlist; the position follows the game's unscaled time; its events go back through UnitySendMessage.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Android {
	public class JavaMusicPlayer {
		readonly JavaActivity activity;
		readonly List<(long id, string path)> queue = new List<(long, string)>();
		bool playlistMode;
		double positionMs, durationMs;
		float clock;

		internal JavaMusicPlayer(JavaActivity activity) { this.activity = activity; }

		// What the player holds: the queue's entries (id, path), the entry at hand and the file it opened.
		public IReadOnlyList<(long id, string path)> Queue { get { return queue; } }
		public int Index { get; private set; } = -1;
		public string CurrentPath { get; private set; }
		public bool IsPrepared { get; private set; }
		public bool IsPlaying { get; private set; }
		public float PositionSeconds { get { return (float)(positionMs / 1000); } }
		public float DurationSeconds { get { return (float)(durationMs / 1000); } }

		// Device events: another app takes the audio focus; the headphones are pulled out. Both pause.
		public void LoseAudioFocus() { IsPlaying = false; Send("OnLostAudioFocus", string.Empty); }
		public void UnplugHeadphones() { IsPlaying = false; Send("OnHeadphonesRemoved", string.Empty); }

		void Send(string method, string arg) {
			if (activity.MusicPlayerObjectName != null) AndroidBridge.UnitySendMessage(activity.MusicPlayerObjectName, method, arg);
		}

		// Opens entry i: a library song by its id, or else the file at its path; OnSongErrorMsg when there is none or it does not decode.
		bool Open(int i) {
			Index = i;
			IsPrepared = IsPlaying = false;
			positionMs = durationMs = 0;
			(long id, string path) = queue[i];
			if (id >= 0) path = activity.MusicLibrary.Find(id)?.Path;
			if (string.IsNullOrEmpty(path) || !File.Exists(path)) {
				CurrentPath = null;
				Send("OnSongErrorMsg", "Unable to open " + (string.IsNullOrEmpty(path) ? "song " + id : path));
				return false;
			}
			durationMs = JavaMusicLibrary.DurationSeconds(path) * 1000.0;
			if (durationMs <= 0) {
				CurrentPath = null;
				Send("OnSongErrorMsg", "Unable to decode " + path);
				return false;
			}
			CurrentPath = path;
			IsPrepared = true;
			return true;
		}

		void Begin(int i) {
			Send("OnSongPreparingMsg", string.Empty);
			if (!Open(i)) return;
			Play();
			Send("OnSongStartMsg", string.Empty);
		}

		void Play() {
			if (positionMs >= durationMs) positionMs = 0;
			clock = Time.realtimeSinceStartup;
			IsPlaying = true;
		}

		// Once a frame: a playing song moves on; at its end OnSongCompletedMsg, then a playlist's next song or OnPlaylistCompletedMsg.
		internal void Advance() {
			float now = Time.realtimeSinceStartup;
			float elapsed = Math.Max(0f, now - clock);
			clock = now;
			if (!IsPlaying) return;
			positionMs += elapsed * 1000.0;
			if (positionMs < durationMs) return;
			positionMs = durationMs;
			IsPlaying = false;
			Send("OnSongCompletedMsg", string.Empty);
			if (!playlistMode) return;
			if (Index + 1 < queue.Count) Begin(Index + 1);
			else {
				IsPrepared = false;
				Send("OnPlaylistCompletedMsg", string.Empty);
			}
		}

		[JavaMethod] internal void createPlaylist() {
			stopSong();
			queue.Clear();
			Index = -1;
		}

		[JavaMethod] internal void addSongToPlaylist(long id, string path) { queue.Add((id, path)); }

		[JavaMethod] internal void playPlaylist() {
			playlistMode = true;
			if (queue.Count == 0) Send("OnPlaylistCompletedMsg", string.Empty);
			else Begin(0);
		}

		// One song, made ready and left paused at its start: OnSongPreparedMsg.
		[JavaMethod] internal void prepareSong(long id, string path) {
			createPlaylist();
			queue.Add((id, path));
			playlistMode = false;
			if (Open(0)) Send("OnSongPreparedMsg", string.Empty);
		}

		[JavaMethod] internal void stopSong() {
			IsPlaying = IsPrepared = false;
			positionMs = 0;
		}

		[JavaMethod] internal void pauseSong() { IsPlaying = false; }
		[JavaMethod] internal void resumeSong() { if (IsPrepared && !IsPlaying) Play(); }
		[JavaMethod] internal void seek(int ms) { if (IsPrepared) positionMs = Math.Min(Math.Max(ms, 0), durationMs); }
		[JavaMethod] internal int getMusicMs() { return (int)positionMs; }
		[JavaMethod] internal int getMusicDurationMs() { return (int)durationMs; }
		[JavaMethod] internal int getCurrentPlaylistIdx() { return Index; }
		[JavaMethod] internal void nextSong() { if (Index + 1 < queue.Count) Begin(Index + 1); }
		[JavaMethod] internal void previousSong() { if (Index > 0) Begin(Index - 1); }
	}
}
