// Stand-in for UnityEngine.PlayerPrefs: integer preferences kept in a file under GAME_DATA_DIR.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
	public static class PlayerPrefs {
		static Dictionary<string, int> values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

		static Dictionary<string, int> Values {
			get {
				if (values == null) {
					values = new Dictionary<string, int>();
					if (File.Exists(FilePath))
						foreach (string line in File.ReadAllLines(FilePath)) {
							int tab = line.LastIndexOf('\t');
							if (tab > 0 && int.TryParse(line.Substring(tab + 1), out int v)) values[line.Substring(0, tab)] = v;
						}
				}
				return values;
			}
		}

		public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out int v) ? v : defaultValue; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static void SetInt(string key, int value) {
			Values[key] = value;
			var lines = new List<string>();
			foreach (var pair in values) lines.Add(pair.Key + "\t" + pair.Value);
			// Rewrites the file on each SetInt, while Unity holds changes in memory until
			// PlayerPrefs.Save or quitting.
			File.WriteAllLines(FilePath, lines);
		}

		internal static void Reset() { values = null; }
	}
}
