// Stand-in for the Google Play APK expansion (OBB) downloader plugin: the expansion file counts as present when it exists under GAME_DATA_DIR/obb.
using System.IO;
using System.Linq;
using UnityEngine;

public static class GooglePlayDownloader {
	// How many times the game asked for the download.
	public static int FetchCount { get; private set; }

	public static string GetExpansionFilePath() {
		return Path.Combine(Application.persistentDataPath, "obb");
	}

	public static string GetMainOBBPath(string expansionFilePath) {
		if (!Directory.Exists(expansionFilePath)) return null;
		return Directory.GetFiles(expansionFilePath, "main.*.obb").FirstOrDefault();
	}

	public static void FetchOBB() {
		FetchCount++;
	}
}
