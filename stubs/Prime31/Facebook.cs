// Stand-in for Prime31's Facebook plugin (FacebookCombo, Facebook, FacebookManager, FacebookSessionDefaultAudience, P31Error): a session with its permissions kept in memory; answers come through FacebookManager's events and the callers' completion handlers.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prime31 {
	public enum FacebookSessionDefaultAudience { Friends, FACEBOOK_SESSION_DEFAULT_AUDIENCE_EVERYONE }

	public class P31Error {
		public string message;
		internal P31Error(string message) { this.message = message; }
		public override string ToString() { return message; }
	}

	public static class FacebookManager {
		public static event Action sessionOpenedEvent;
		public static event Action<P31Error> loginFailedEvent;
		public static event Action reauthorizationSucceededEvent;
		public static event Action<P31Error> reauthorizationFailedEvent;
		public static event Action<string> dialogCompletedWithUrlEvent;
		public static event Action<P31Error> dialogFailedEvent;

		internal static void SessionOpened() { sessionOpenedEvent?.Invoke(); }
		internal static void LoginFailed(string error) { loginFailedEvent?.Invoke(new P31Error(error)); }
		internal static void ReauthorizationSucceeded() { reauthorizationSucceededEvent?.Invoke(); }
		internal static void ReauthorizationFailed(string error) { reauthorizationFailedEvent?.Invoke(new P31Error(error)); }
		internal static void DialogCompleted(string url) { dialogCompletedWithUrlEvent?.Invoke(url); }
		internal static void DialogFailed(string error) { dialogFailedEvent?.Invoke(new P31Error(error)); }
	}

	public static class FacebookCombo {
		internal const string userId = "100000000000001";
		internal const string userName = "Player";
		internal static bool initialized;
		internal static bool sessionOpen;
		internal static readonly List<string> permissions = new List<string>();
		internal static readonly List<string> friends = new List<string>();

		public static void init() { initialized = true; }

		public static void loginWithReadPermissions(string[] permissions) {
			// No login screen is shown. On the next callback the session opens with public_profile
			// and every asked permission, and it fails only when init() has not been called. With
			// the real Facebook login, the player can cancel or turn down permissions.
			PluginCallbacks.Later(() => {
				if (!initialized) { FacebookManager.LoginFailed("Facebook is not initialized"); return; }
				sessionOpen = true;
				Grant(new[] { "public_profile" });
				Grant(permissions);
				FacebookManager.SessionOpened();
			});
		}

		public static void reauthorizeWithPublishPermissions(string[] permissions, FacebookSessionDefaultAudience defaultAudience) { Reauthorize(permissions); }
		public static void reauthorizeWithReadPermissions(string[] permissions) { Reauthorize(permissions); }

		static void Reauthorize(string[] asked) {
			// As with login, every asked permission is granted without a prompt once a session is
			// open.
			PluginCallbacks.Later(() => {
				if (!sessionOpen) { FacebookManager.ReauthorizationFailed("Session is not open"); return; }
				Grant(asked);
				FacebookManager.ReauthorizationSucceeded();
			});
		}

		static void Grant(string[] asked) {
			if (asked == null) return;
			foreach (string p in asked) if (!permissions.Contains(p)) permissions.Add(p);
		}

		public static bool isSessionValid() { return sessionOpen; }
		public static void logout() { sessionOpen = false; permissions.Clear(); }
		public static string getAppLaunchUrl() { return string.Empty; }

		public static void showDialog(string dialogType, Dictionary<string, string> options) {
			PluginCallbacks.Later(() => {
				if (!sessionOpen) FacebookManager.DialogFailed("Session is not open");
				else FacebookManager.DialogCompleted("fbconnect://success?dialog=" + Uri.EscapeDataString(dialogType ?? ""));
			});
		}

		// Test hook: the player has this Facebook friend (listed by "me/friends").
		public static void TestAddFriend(string id) { friends.Add(id); }

		// Test hook: back to a fresh device (not initialized, no session, no friends).
		public static void TestReset() { initialized = false; logout(); friends.Clear(); }
	}

	public class Facebook {
		static readonly Facebook theInstance = new Facebook();
		public static Facebook instance { get { return theInstance; } }

		public void postImage(byte[] image, string message, Action<string, object> completionHandler) {
			PluginCallbacks.Later(() => {
				if (!FacebookCombo.sessionOpen) completionHandler?.Invoke("Session is not open", null);
				else if (!FacebookCombo.permissions.Contains("publish_actions")) completionHandler?.Invoke("(#200) Requires extended permission: publish_actions", null);
				else {
					// Nothing is uploaded. Success needs only an open session and the
					// publish_actions permission, and the answer carries a random id.
					Debug.Log("Facebook: posted an image of " + (image == null ? 0 : image.Length) + " bytes: " + message);
					completionHandler?.Invoke(null, "{\"id\":\"" + Guid.NewGuid().ToString("N") + "\"}");
				}
			});
		}

		public void getSessionPermissionsOnServer(Action<string, List<string>> completionHandler) {
			PluginCallbacks.Later(() => {
				if (!FacebookCombo.sessionOpen) completionHandler?.Invoke("Session is not open", null);
				else completionHandler?.Invoke(null, FacebookCombo.permissions.ToList());
			});
		}

		// The result is JSON text: "me" is the signed-in user, "me/friends" the test's friends; every other path is an empty list.
		public void graphRequest(string path, Action<string, object> completionHandler) {
			PluginCallbacks.Later(() => {
				if (!FacebookCombo.sessionOpen) completionHandler?.Invoke("Session is not open", null);
				else if (path.Trim('/') == "me") completionHandler?.Invoke(null, "{\"id\":\"" + FacebookCombo.userId + "\",\"name\":\"" + FacebookCombo.userName + "\"}");
				else if (path.Trim('/') == "me/friends") completionHandler?.Invoke(null, "{\"data\":[" + string.Join(",", FacebookCombo.friends.Select(f => "{\"id\":\"" + f + "\"}")) + "]}");
				else completionHandler?.Invoke(null, "{\"data\":[]}");
			});
		}
	}
}
