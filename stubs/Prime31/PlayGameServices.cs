// Stand-in for Prime31's Play Game Services plugin for Android (PlayGameServices, GPGManager, GPGPlayerInfo): a signed-in player, unlocked achievements and best scores kept in memory; answers come through GPGManager's events.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GPGPlayerInfo {
	public string playerId;
	public string name;
}

public static class GPGManager {
	public static event Action<string> authenticationSucceededEvent;
	public static event Action<string> authenticationFailedEvent;
	public static event Action userSignedOutEvent;
	public static event Action<string, bool> unlockAchievementSucceededEvent;
	public static event Action<string, string> unlockAchievementFailedEvent;
	public static event Action<string, string> submitScoreFailedEvent;

	internal static void AuthenticationSucceeded(string playerId) { authenticationSucceededEvent?.Invoke(playerId); }
	internal static void UnlockAchievementSucceeded(string id, bool isNew) { unlockAchievementSucceededEvent?.Invoke(id, isNew); }
	internal static void UnlockAchievementFailed(string id, string error) { unlockAchievementFailedEvent?.Invoke(id, error); }
	internal static void SubmitScoreFailed(string leaderboardId, string error) { submitScoreFailedEvent?.Invoke(leaderboardId, error); }
}

public static class PlayGameServices {
	const string firstPlayerId = "g01234567890123456789";
	static string playerId = firstPlayerId;
	const string playerName = "Player";
	static bool signedIn;
	static readonly HashSet<string> unlocked = new HashSet<string>();
	static readonly Dictionary<string, long> bestScores = new Dictionary<string, long>();

	public static void authenticate() {
		PluginCallbacks.Later(() => {
			signedIn = true;
			GPGManager.AuthenticationSucceeded(playerId);
		});
	}

	public static bool isSignedIn() { return signedIn; }

	// A sign-out asked by the game raises no event (the plugin raises userSignedOutEvent only when the player signs out in Google's own screens).
	public static void signOut() { signedIn = false; }

	public static GPGPlayerInfo getLocalPlayerInfo() {
		return signedIn ? new GPGPlayerInfo { playerId = playerId, name = playerName } : new GPGPlayerInfo { playerId = string.Empty, name = string.Empty };
	}

	public static void submitScore(string leaderboardId, long score, string tag) {
		PluginCallbacks.Later(() => {
			if (!signedIn) { GPGManager.SubmitScoreFailed(leaderboardId, "Not signed in"); return; }
			if (!bestScores.TryGetValue(leaderboardId, out long best) || score > best) bestScores[leaderboardId] = score;
		});
	}

	public static void showLeaderboard(string leaderboardId) { Debug.Log("Play Game Services: leaderboard " + leaderboardId + " shown"); }
	public static void showAchievements() { Debug.Log("Play Game Services: achievements shown"); }

	public static void unlockAchievement(string achievementId, bool showsPopup) {
		PluginCallbacks.Later(() => {
			if (!signedIn) { GPGManager.UnlockAchievementFailed(achievementId, "Not signed in"); return; }
			GPGManager.UnlockAchievementSucceeded(achievementId, unlocked.Add(achievementId));
		});
	}

	// Test hook: the next sign-in picks this account (the player chooses another Google account).
	public static void TestUseAccount(string id) { playerId = id; }

	// Test hook: back to a fresh device (signed out, nothing unlocked or submitted, the first account).
	public static void TestReset() { signedIn = false; unlocked.Clear(); bestScores.Clear(); playerId = firstPlayerId; }
}
