// Stand-in for Prime31's Twitter plugin (TwitterCombo, TwitterManager): a signed-in state kept in memory; answers come through TwitterManager's events.
using System;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace Prime31 {
	public static class TwitterManager {
		public static event Action<string> loginSucceededEvent;
		public static event Action<string> loginFailedEvent;
		public static event Action<object> requestDidFinishEvent;
		public static event Action<string> requestDidFailEvent;

		internal static void LoginSucceeded(string username) { loginSucceededEvent?.Invoke(username); }
		internal static void LoginFailed(string error) { loginFailedEvent?.Invoke(error); }
		internal static void RequestDidFinish(object result) { requestDidFinishEvent?.Invoke(result); }
		internal static void RequestDidFail(string error) { requestDidFailEvent?.Invoke(error); }
	}

	public static class TwitterCombo {
		const string username = "player";
		static bool initialized;
		static bool loggedIn;

		/// <summary>
		/// In this stub the keys are ignored and nothing is checked. The plugin uses them to sign
		/// the player in with Twitter, so here any keys, even wrong ones, let the login succeed.
		/// </summary>
		public static void init(string consumerKey, string consumerSecret) { initialized = true; }

		public static void showLoginDialog() {
			PluginCallbacks.Later(() => {
				if (!initialized) { TwitterManager.LoginFailed("Twitter is not initialized"); return; }
				loggedIn = true;
				TwitterManager.LoginSucceeded(username);
			});
		}

		public static void postStatusUpdate(string status, string pathToImage) {
			PluginCallbacks.Later(() => {
				if (!loggedIn) TwitterManager.RequestDidFail("Not logged in");
				else if (!string.IsNullOrEmpty(pathToImage) && !File.Exists(pathToImage)) TwitterManager.RequestDidFail("Image not found: " + pathToImage);
				else {
					Debug.Log("Twitter: posted status '" + status + "'" + (string.IsNullOrEmpty(pathToImage) ? "" : " with " + pathToImage));
					TwitterManager.RequestDidFinish("{\"text\":" + JsonSerializer.Serialize(status ?? "") + "}");
				}
			});
		}

		public static void logout() { loggedIn = false; }
		public static bool isLoggedIn() { return loggedIn; }

		// Test hook: back to a fresh device (not initialized, signed out).
		public static void TestReset() { initialized = false; loggedIn = false; }
	}
}
