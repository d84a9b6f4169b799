// Stand-in for UnityEngine.AssetBundle and Caching (Unity 4): a bundle is a plain text file naming its assets; a loaded asset is a blank placeholder of the asked type.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine {
	// The bundle file: a first line "AssetBundle [name]", then one asset name a line, optionally followed by a tab and
	// a length in seconds (for audio clips); "*" names every asset; blank lines and lines starting with '#' are skipped.
	public class AssetBundle : Object {
		internal const string Header = "AssetBundle";

		static readonly ConditionalWeakTable<GameObject, AssetBundle> placeholders = new ConditionalWeakTable<GameObject, AssetBundle>();
		readonly Dictionary<string, float> assets = new Dictionary<string, float>();
		readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();
		bool unloaded;

		AssetBundle() { }

		// The bundle in these bytes; null for data that is no bundle, as Unity answers for a corrupt file.
		internal static AssetBundle FromBytes(byte[] data) {
			if (data == null) return null;
			string[] lines = Encoding.UTF8.GetString(data).TrimStart('\uFEFF').Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
			string[] first = lines.Length > 0 ? lines[0].Trim().Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries) : new string[0];
			if (first.Length == 0 || first[0] != Header) {
				Debug.LogError("The asset bundle can't be loaded: the data is not an asset bundle");
				return null;
			}
			var bundle = new AssetBundle { name = first.Length > 1 ? first[1].Trim() : string.Empty };
			foreach (string line in lines.Skip(1)) {
				if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
				string[] parts = line.Split('\t');
				float seconds = 0f;
				if (parts.Length > 1) float.TryParse(parts[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds);
				bundle.assets[parts[0].Trim()] = seconds;
			}
			return bundle;
		}

		internal bool Contains(string name) { return !unloaded && name != null && (assets.ContainsKey(name) || assets.ContainsKey("*")); }

		// The same asset for the same name and type until it is destroyed or the bundle is unloaded with its objects.
		public Object Load(string name, Type type) {
			if (!Contains(name) || type == null) return null;
			if (loaded.TryGetValue((name, type), out Object asset) && asset != null) return asset;
			asset = Placeholder(name, type, assets.TryGetValue(name, out float seconds) ? seconds : assets["*"]);
			if (asset != null) loaded[(name, type)] = asset;
			return asset;
		}

		// Whether the object is a GameObject asset of a bundle (a prefab, which Unity instantiates active).
		internal static bool IsAsset(GameObject go) { return go != null && placeholders.TryGetValue(go, out _); }

		Object Placeholder(string name, Type type, float seconds) {
			if (type == typeof(GameObject) || type == typeof(Object)) {
				var go = new GameObject(name);
				go.SetActive(false);
				// A prefab of the game's bundles carries a collider, which the code reads for its bounds.
				go.AddComponent<BoxCollider>();
				placeholders.Add(go, this);
				return go;
			}
			if (type.IsAssignableFrom(typeof(Texture2D))) return new Texture2D { name = name };
			if (type == typeof(AudioClip)) return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
			if (type == typeof(TextAsset)) return new TextAsset(name, new byte[0]);
			if (typeof(Component).IsAssignableFrom(type)) return null;
			if (!typeof(Object).IsAssignableFrom(type) || type.IsAbstract) return null;
			try {
				var obj = (Object)Activator.CreateInstance(type, true);
				obj.name = name;
				return obj;
			}
			catch (MissingMethodException) { return null; }
		}

		// The bundle's assets stay loadable no more; with true, the assets it gave out are destroyed too.
		public void Unload(bool unloadAllLoadedObjects) {
			unloaded = true;
			if (unloadAllLoadedObjects)
				foreach (Object asset in loaded.Values) {
					if (asset is GameObject go) DestroyImmediate(go);
					else if (asset != null) asset.destroyed = true;
				}
			loaded.Clear();
		}
	}

	public static class Caching {
		public static bool ready { get { return true; } }
	}
}
