// Stand-in for UnityEngine.Application: the data folder is the setting GAME_DATA_DIR; levels load through the host's scene builder.
using System;
using System.IO;

namespace UnityEngine {
	public static class Application {
		public static string persistentDataPath {
			get {
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Directory.GetCurrentDirectory(), "game_data");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
		public static int targetFrameRate { get; set; }

		/// <summary>
		/// Unlike Unity, which opens the link in the browser, this stub only records and logs the
		/// address.
		/// </summary>
		public static void OpenURL(string url) { UnityHost.openedURLs.Add(url); Debug.Log("OpenURL " + url); }

		public static void LoadLevel(string name) { UnityHost.QueueLevel(name, false); }
		public static void LoadLevelAdditive(string name) { UnityHost.QueueLevel(name, true); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { UnityHost.QueueLevel(name, true); return new AsyncOperation(); }
	}
}
