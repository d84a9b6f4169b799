// Stand-in for UnityEngine.Resources and TextAsset: loads files under Resources/ in the output folder (copied from src/Resources);
// a prefab path that the start registers (UnityHost.AddResourcesPrefab) loads as a blank placeholder prefab.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine {
	public class TextAsset : Object {
		readonly byte[] data;
		public TextAsset(string name, byte[] data) { this.name = name; this.data = data; }
		public string text { get { return Encoding.UTF8.GetString(data); } }
		public byte[] bytes { get { return data; } }
	}

	public static class Resources {
		internal static string Folder { get { return UnityHost.ResourcesFolder ?? Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		// The prefab paths that the start registers, with the placeholder made on the first Load.
		internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type type) {
			GameObject prefab;
			if (prefabs.TryGetValue(path, out prefab) && type.IsAssignableFrom(typeof(GameObject))) {
				if (prefab == null) prefabs[path] = prefab = UnityHost.AsPrefab(new GameObject(Path.GetFileName(path)) { keepOnLoad = true });
				return prefab;
			}
			string dir = Path.GetDirectoryName(Path.Combine(Folder, path));
			string name = Path.GetFileName(path);
			if (!Directory.Exists(dir)) return null;
			string file = Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == name || Path.GetFileName(f) == name).OrderBy(f => f.Length).FirstOrDefault();
			if (file == null) return null;
			if (type.IsAssignableFrom(typeof(TextAsset))) return new TextAsset(name, File.ReadAllBytes(file));
			if (type.IsAssignableFrom(typeof(Texture2D))) return new Texture2D(2, 2) { name = name };
			return null;
		}
		public static void UnloadAsset(Object asset) { }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}
}
