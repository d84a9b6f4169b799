// Stand-in for the game's Java activity (static field "context") and its sign-in and SFX objects: a local test player signs in; callbacks go back through UnitySendMessage.
using System.Collections.Generic;
using UnityEngine;

namespace Android {
	public class JavaActivity {
		public JavaAuthentication Authentication { get; } = new JavaAuthentication();
		public JavaSFX SFX { get; } = new JavaSFX();
		public JavaMusicLibrary MusicLibrary { get; } = new JavaMusicLibrary();
		public JavaMusicPlayer MusicPlayer { get; }
		public JavaDownloader Downloader { get; } = new JavaDownloader();
		// The object that hears the music player's messages (setUnityMusicPlayerName).
		public string MusicPlayerObjectName { get; private set; }

		internal JavaActivity() { MusicPlayer = new JavaMusicPlayer(this); }

		[JavaMethod] internal JavaAuthentication getAuthentication() { return Authentication; }
		[JavaMethod] internal JavaSFX getSFX() { return SFX; }
		[JavaMethod] internal void setUnityMusicPlayerName(string name) { MusicPlayerObjectName = name; }
		[JavaMethod] internal JavaMusicLibrary getMusicLibrary() { return MusicLibrary; }
		[JavaMethod] internal JavaMusicPlayer getMusicPlayer() { return MusicPlayer; }
		[JavaMethod] internal JavaDownloader getDownloader() { return Downloader; }

		// The system's low-memory warning, which the activity passes on to the named object.
		public void LowMemory(string gameObjectName) { AndroidBridge.UnitySendMessage(gameObjectName, "OnLowMemoryMsg", string.Empty); }

		internal void Update() {
			Authentication.Update();
			MusicPlayer.Advance();
		}
	}

	// Google Play sign-in of the device's player.
	public class JavaAuthentication {
		// The signed-in player's Google+ id, and the ids of the player's friends.
		public string PlayerId = "local-test-player";
		public List<string> Friends = new List<string>();
		// Test switches: connect fails; the auth code comes only after this many retries; no auth code at all.
		public bool SignInFails;
		public int AuthCodeRetries;
		public bool NoAuthCode;

		public string UnityObjectName { get; private set; }
		public bool IsConnected { get; private set; }
		public int ConnectCount { get; private set; }

		bool retrying;
		int codes;
		List<string> friendList = new List<string>();

		void Send(string method, string arg) {
			if (UnityObjectName != null) AndroidBridge.UnitySendMessage(UnityObjectName, method, arg);
		}

		// A retry ends one frame after it began.
		internal void Update() {
			if (!retrying) return;
			retrying = false;
			Send("OnRetryAuthenticationMsg", string.Empty);
		}

		[JavaMethod] internal void setUnityAuthenticationObject(string name) { UnityObjectName = name; }

		[JavaMethod] internal void connect() {
			ConnectCount++;
			if (SignInFails) {
				IsConnected = false;
				Send("OnGooglePlayConnectionFailedMsg", "SIGN_IN_FAILED");
				return;
			}
			IsConnected = true;
			Send("OnGooglePlayConnectionSucceededMsg", string.Empty);
		}

		[JavaMethod] internal void disconnect() { IsConnected = false; retrying = false; }
		[JavaMethod] internal bool isConnected() { return IsConnected; }
		[JavaMethod] internal bool getRetrying() { return retrying; }

		// A one-time server auth code; null while signed out or while a retry runs.
		[JavaMethod] internal string getAuthorizationCode() {
			if (!IsConnected || NoAuthCode || retrying) return null;
			if (AuthCodeRetries > 0) {
				AuthCodeRetries--;
				retrying = true;
				return null;
			}
			return "authcode-" + PlayerId + "-" + (++codes);
		}

		[JavaMethod] internal string getPlusId() { return IsConnected ? PlayerId : null; }

		// Loads the friend list (empty while signed out) and answers OnFriendListCompleted.
		[JavaMethod] internal void getFriends() {
			friendList = IsConnected ? new List<string>(Friends) : new List<string>();
			Send("OnFriendListCompleted", string.Empty);
		}

		[JavaMethod] internal int getNumFriends() { return friendList.Count; }
		[JavaMethod] internal string getFriend(int index) { return friendList[index]; }
	}

	public class JavaSFX {
		public int SlapCount { get; private set; }
		public float LastSlapVolume { get; private set; }

		[JavaMethod] internal void playSlap(float volume) {
			SlapCount++;
			LastSlapVolume = volume;
		}
	}
}
