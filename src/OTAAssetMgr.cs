using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Downloads asset bundles and songs through the Java downloader, loads bundles via the Unity
/// cache, and tracks weighted progress, pause and error state.
/// </summary>
public class OTAAssetMgr : MonoBehaviour {

	private Dictionary<string, AssetBundle> assetBundles = new Dictionary<string, AssetBundle>();
	/// <summary>
	/// Bundle name to (remote URL, version); must hold every key read in LoadContentCoroutine or
	/// the lookup throws.
	/// </summary>
	private Dictionary<string, KeyValuePair<string, int>> bundleData = new Dictionary<string, KeyValuePair<string, int>>();
	private Dictionary<string, string> songData = new Dictionary<string, string>();
	private HashSet<string> loadedSongs = new HashSet<string>();

	private bool done;
	private bool error;
	private bool ioError;
	private bool started;
	private bool paused;
	private bool forceCache;
	private bool editorForceLocal;

	//For downloads with a status
	private int numFileChunks;
	/// <summary>
	/// Weights per bundle in the order of the keys array; they sum to 47, which matches the
	/// constant in numFileChunks.
	/// </summary>
	private int[] chunkSizes;
	private float[] chunkProgresses;

	//For songs, which are downloaded via Java anytime Bundles aren't cached
	private int songChunkSize;
	private float[] songChunkProgresses;

	//bool that tells us if specific assets are in memory
	private bool[] downloaded;
	private bool[] songDownloaded;
	private bool[] pausedChunks;
	private bool[] songPausedChunks;



	/// <summary>
	/// Timer-based value from 0 to 1 over 15 unpaused seconds, blended into GetProgress.
	/// </summary>
	private float fakeProgress;
	private bool isCaching;

	//For the singleton pattern
	public static OTAAssetMgr Instance { get; private set; }

	public DefaultHandler OnLoadComplete;

	private float lastProgress;
	private float pauseTime;

	void Awake() {

		Instance = this;

	}

	void OnDestroy() {

		if(Instance == this) {

			Instance = null;

		}

		//Unload all asset bundles from memory

		foreach(AssetBundle bundle in assetBundles.Values) {

			bundle.Unload(true);

		}

	}

	void Start() {

		//Create the cache directory
		System.IO.Directory.CreateDirectory(Application.persistentDataPath + "/Bundles");

		//Songs folder needs to exist or else downloading will fail when writing the incomplete version
		System.IO.Directory.CreateDirectory(Application.persistentDataPath + "/Songs");

	}

	public void AddBundleData(string name, string url, int version) {

		bundleData[name] = new KeyValuePair<string, int>(url, version);

	}

	public void ForceCachedLoad() {

		forceCache = true;

	}

	public void DontForceCachedLoad() {

		forceCache = false;

	}

	/// <summary>
	/// Resets the status flags before starting so IsWorking, HadError and IsPaused reflect only
	/// this run.
	/// </summary>
	public void LoadContent(Action successCallback, Action errorCallback) {

		error = false;
		ioError = false;
		done = false;
		started = true;
		paused = false;
		isCaching = false;

		StartCoroutine(LoadContentCoroutine(successCallback, errorCallback));

	}

	/// <summary>
	/// Stops every coroutine on this object, including song and bundle waits, then clears the Java
	/// queue; exceptions are only logged.
	/// </summary>
	public void CancelCurrentDownload() {

        try {
		
			StopAllCoroutines();

			using(AndroidJavaClass javaClass = new AndroidJavaClass("com.ralravel.beatniks.BeatniksActivity")) {

				AndroidJavaObject javaActivity = javaClass.GetStatic<AndroidJavaObject>("context");
				AndroidJavaObject javaDownloader = javaActivity.Call<AndroidJavaObject>("getDownloader");

				javaDownloader.Call("cancelPendingRequests");
				javaDownloader.Call("clearQueue");

			}

		} catch(Exception ex) {

			Debug.LogException(ex);

		}

	}

	public void AddSong(string name, string url) {

		songData[name] = url;

	}

	public void ClearBundleData() {

		bundleData.Clear();
		songData.Clear();

	}

	/// <summary>
	/// True until bundle data has been supplied; ClearBundleData makes it true again.
	/// </summary>
	public bool MustLoadData() {

		return bundleData.Count == 0;

	}

	/// <summary>
	/// Pausing freezes the timer, so the blended progress does not creep forward while downloads
	/// are paused.
	/// </summary>
	IEnumerator FakeProgress () {
		float t = 0.0f;
		while (t < 15.0f)
		{
			if (!paused)
				t += Time.deltaTime;
			fakeProgress = t / 15.0f;
			yield return new WaitForEndOfFrame();
		}	
		fakeProgress = 1.0f;
	
	}

	IEnumerator LoadContentCoroutine(Action successCallback, Action errorCallback) {

		while(!Caching.ready) {

			yield return null;

		}

		fakeProgress = 0;
		// Restarting by name resets the timer when loading is retried.
		StopCoroutine("FakeProgress");
		StartCoroutine("FakeProgress");

		//Determines root resource path
		string path = Application.dataPath;

		//It's configurable to have the build sit INSIDE the mobile app bundle ID that looks like com.beatniks.appname, up from there is the normal location where the apk would be stored (i.e. /sdcard/Android/data)
		path = Utl.UpOneLevel(path);
		path = Utl.UpOneLevel(path);

		int numBundles = 7;

		string furniturePath;
		string accessoryPath;
		string characterPath;
		string cookingPath;
		string audioPath;
		string minePath;

		int furnitureVersion;
		int accessoryVersion;
		int characterVersion;
		int cookingVersion;
		int audioVersion;
		int mineVersion;

		string scenesPath;
		int scenesVersion;

		// With forced caching, empty paths and version 0 are used; any bundle or song that turns
		// out to need a download ends the run as an error.
		if(!forceCache) {

			//Make sure the data for the required bundles has been set
			if(bundleData.Count == 0) {

				error = true;

				if(errorCallback != null)
					errorCallback();

				yield break;

			}

			furniturePath = bundleData["furniture"].Key;
			accessoryPath = bundleData["accessories"].Key;
			characterPath = bundleData["character"].Key;
			cookingPath = bundleData["cooking"].Key;
			audioPath = bundleData["audio"].Key;
			minePath = bundleData["mine"].Key;

			furnitureVersion = bundleData["furniture"].Value;
			accessoryVersion = bundleData["accessories"].Value;
			characterVersion = bundleData["character"].Value;
			cookingVersion = bundleData["cooking"].Value;
			audioVersion = bundleData["audio"].Value;
			mineVersion = bundleData["mine"].Value;

			scenesPath = bundleData["scenes"].Key;
			scenesVersion = bundleData["scenes"].Value;

		} else {

			furniturePath = string.Empty;
			accessoryPath = string.Empty;
			characterPath = string.Empty;
			cookingPath = string.Empty;
			audioPath = string.Empty;
			minePath = string.Empty;

			furnitureVersion = 0;
			accessoryVersion = 0;
			characterVersion = 0;
			cookingVersion = 0;
			audioVersion = 0;
			mineVersion = 0;

			scenesPath = string.Empty;
			scenesVersion = 0;

		}

		// 47 is the sum of chunkSizes; each song weighs 5, matching songChunkSize.
		numFileChunks = 47 + 5 * songData.Count;

		string[] keys = new string[] { "furniture", "accessories", "character", "cooking", "mine", "audio", "scenes" };
		string[] paths = new string[] { furniturePath, accessoryPath, characterPath, cookingPath, minePath, audioPath, scenesPath };
		int[] versions = new int[] { furnitureVersion, accessoryVersion, characterVersion, cookingVersion, mineVersion, audioVersion, scenesVersion };

		chunkSizes = new int[] {
			2, //furniture
			3, //accessory
			2, //character
			1, //cooking
			1, //mine
			13, //audio
			25 //scenes!
		};

		//Reset progresses
		chunkProgresses = new float[numBundles];
		downloaded = new bool[numBundles];
		pausedChunks = new bool[numBundles];

		songChunkProgresses = new float[songData.Count];
		songDownloaded = new bool[songData.Count];
		songPausedChunks = new bool[songData.Count];

		for(int i = 0; i < songData.Count; ++i) {
			
			songChunkProgresses[i] = 0.0f;
			songDownloaded[i] = false;
			songPausedChunks[i] = false;

		}

		songChunkSize = 5;

		//Setup downloads
		using(AndroidJavaClass javaClass = new AndroidJavaClass("com.ralravel.beatniks.BeatniksActivity")) {

			AndroidJavaObject javaActivity = javaClass.GetStatic<AndroidJavaObject>("context");
			AndroidJavaObject javaDownloader = javaActivity.Call<AndroidJavaObject>("getDownloader");

			// Clears any queue left from a previous run so stale requests don't share keys with
			// this one.
			javaDownloader.Call("cancelPendingRequests");
			javaDownloader.Call("clearQueue");

			for(int i = 0; i < keys.Length; ++i) {

				string remotePath;
				string localPath;

				if(NeedsToDownload(keys[i], paths[i], versions[i], out remotePath, out localPath)) {

					Debug.Log("Do need to download " + keys[i]);

					//If caching is forced and we think we should download, this is a problem so just bail
					if(forceCache) {

						error = true;

						if(errorCallback != null)
							errorCallback();

						yield break;

					}

					// Removes a partial or outdated file before the downloader writes to the same
					// path.
					System.IO.File.Delete(localPath);

					javaDownloader.Call("enqueueDownload", keys[i], remotePath, "file:///" + localPath);

					// Marked incomplete until LoadAssetBundle finishes, so an interrupted download
					// is not later taken as a valid cache file.
					SaveData.Instance.GetDeviceData().SetAssetBundleDownloadComplete(keys[i], false);

				} else {

					Debug.Log("Don't need to download " + keys[i]);

				}

			}

			DataArray songsFile = DataMgr.Instance.GetFileArray("songs");

			// Iterates the songs data file, not songData; a song missing from songData ends the run
			// as an error when its file must be downloaded.
			for(int i = 0; i < songsFile.GetNumNodes(); ++i) {

				DataArray songArr = songsFile.GetArray(i);
				string name = songArr.GetString(0);

				string localPath = Application.persistentDataPath + "/Songs/" + songArr.GetTaggedString("path");

				if(!System.IO.File.Exists(localPath) || !SaveData.Instance.GetDeviceData().GetSongDownloadComplete(name)) {

					//If caching is forced and we think we should download, this is a problem so just bail
					if(forceCache) {

						error = true;

						if(errorCallback != null)
							errorCallback();

						yield break;

					}

					string remotePath;

					if(!songData.TryGetValue(name, out remotePath)) {

						BeatniksDebugMgr.LogError("No data for song " + name);

						error = true;

						if(errorCallback != null)
							errorCallback();

						yield break;

					}

					System.IO.File.Delete(localPath);

					javaDownloader.Call("enqueueDownload", name, remotePath, "file:///" + localPath);

					SaveData.Instance.GetDeviceData().SetSongDownloadComplete(name, false);

				}

			}

			// All requests are queued before downloading starts; the per-bundle and per-song
			// coroutines below then poll by key.
			javaDownloader.Call("beginDownloading");

		}

		//Load asset bundles
		for(int i = 0; i < numBundles; ++i) {

			StartCoroutine(LoadAssetBundle(keys[i], paths[i], versions[i], chunkSizes[i], i));

		}

		//Load songs
		StartCoroutine(LoadSongs());

		//Wait for downloads to complete
		while(true) {

			if(error) { //If there was an error in some other coroutine, bail immediately

				if(errorCallback != null) {

					errorCallback();

				}

				yield break;

			}

			bool ready = true;
			// Counts as paused only when every unfinished item reports paused; a run with nothing
			// pending is not reported as paused.
			bool paused = true;

			for(int i = 0; i < numBundles; ++i) {

				if(!downloaded[i]) {

					ready = false;

				}

				if(!downloaded[i] && !pausedChunks[i]) {

					paused = false;

				}

			}

			for(int i = 0; i < songData.Count; ++i) {

				if(!songDownloaded[i]) {

					ready = false;

				}

				if(!songDownloaded[i] && !songPausedChunks[i]) {

					paused = false;

				}

			}

			this.paused = paused && !ready;

			if(!ready) {
				
				yield return null;
				continue;

			}

			break;

		}

		done = true;

		if(OnLoadComplete != null) {

			OnLoadComplete(this, null);

		}

		if(successCallback != null) {

			successCallback();

		}

	}

	/// <summary>
	/// Returns true when the bundle must come from the remote path. assetPath is the remote URL or
	/// the cache file URL, and cachePath is the local file; both stay empty when the bundle is
	/// already in memory.
	/// </summary>
	private bool NeedsToDownload(string key, string path, int version, out string assetPath, out string cachePath) {

		assetPath = string.Empty;
		cachePath = string.Empty;

		if(assetBundles.ContainsKey(key)) {

			return false;

		}

		cachePath = Application.persistentDataPath + "/Bundles/" + key + ".unity3d";

		bool usingCache = false;

		if(SaveData.Instance) {
			//If there's an entry in the cache then we may be able to use/need that version

			//Version of the bundle that's actually stored in the cache
			int storedVersion = SaveData.Instance.GetDeviceData().GetAssetBundleVersion(key);

			// refresh the scenes if the client version has changed
			bool sceneBundleMatches = Version.VERSION == SaveData.Instance.GetDeviceData().GetSceneBundleClientVersion();
			// The scenes bundle is also redownloaded whenever the client version differs from the
			// one recorded when it was last fetched.
			bool mustForceDownload = (key == "scenes" && !sceneBundleMatches);
			
			// A stored version below 0 means nothing was recorded; with forceCache a version
			// mismatch alone does not force a download.
			if(editorForceLocal || (!forceCache && (storedVersion < 0 || storedVersion != version) || mustForceDownload)) {//If the cache version isn't the latest version we'll need to download
				
				assetPath = path;

			} else {

				assetPath = "file:///" + cachePath;

				//If we have the latest version, double-check to be sure the file for it actually exists (did it during development to test clearing the cache)
				if(!System.IO.File.Exists(cachePath) || !SaveData.Instance.GetDeviceData().GetAssetBundleDownloadComplete(key)) {

					assetPath = path;

				} else {

					usingCache = true;

				}

			}

		} else {

			//Fallback if we cant access the DeviceData class
			assetPath = path;

		}

		return !usingCache;

	}

	IEnumerator LoadAssetBundle(string key, string path, int version, int sizeThisChunk, int bundleIndex) {

		//If another file already loaded this bundle then bail, hit watch out on the boolean logic
		if(assetBundles.ContainsKey(key)) {

			chunkProgresses[bundleIndex] = 1;
			downloaded[bundleIndex] = true;

			yield break;

		}

		string assetPath;
		string cachePath;
		// Calls NeedsToDownload again, so the result must agree with the enqueue decision in
		// LoadContentCoroutine for the key to be polled.
		bool usingLocalFilePath = !NeedsToDownload(key, path, version, out assetPath, out cachePath);

		BeatniksDebugMgr.Log(assetPath);

		//If we couldn't find the bundle in the GBC, try and download it
		if(!usingLocalFilePath) {

			//Using Download Manager 

			Debug.Log("YES waiting on " + key + " download to finish");

			//If cache download is forced and there's a mismatch this is a problem so just bail
			if(forceCache) {

				error = true;

				yield break;

			}

			using(AndroidJavaClass javaClass = new AndroidJavaClass("com.ralravel.beatniks.BeatniksActivity")) {

				AndroidJavaObject javaActivity = javaClass.GetStatic<AndroidJavaObject>("context");
				AndroidJavaObject javaDownloader = javaActivity.Call<AndroidJavaObject>("getDownloader");

				//Wait until the download is complete
				while(!javaDownloader.Call<bool>("isDone", key) && !javaDownloader.Call<bool>("hadError", key)) {

					// The download fills the first half of this bundle's progress and the cache
					// load fills the second half.
					chunkProgresses[bundleIndex] = javaDownloader.Call<float>("getProgress", key) * 0.5f;

					// The random delay spreads out the JNI polling of concurrent coroutines across
					// frames.
					yield return new WaitForSeconds(UnityEngine.Random.Range(0.05f, 0.2f));
					javaDownloader.Call("updateStatus", key);

					pausedChunks[bundleIndex] = javaDownloader.Call<bool>("isPaused", key);

				}

				chunkProgresses[bundleIndex] = 0.5f;

				//Check for errors
				if(javaDownloader.Call<bool>("hadError", key)) {

					BeatniksDebugMgr.LogError("Java download had an error");

					error = true;

					if(javaDownloader.Call<bool>("hadDiskFullError", key)) {

						ioError = true;

					}

					yield break;

				} else {

					if(key == "scenes")
						SaveData.Instance.GetDeviceData().SetSceneBundleClientVersion(Version.VERSION);

				}

			}

		} else {

			Debug.Log("Not waiting on " + key + " download to finish");

		}

		//At this point we know it's been downloaded since the filepath is no longer pointing to a remote URL

		//Set complete!
		if(SaveData.Instance) {

			SaveData.Instance.GetDeviceData().SetAssetBundleDownloadComplete(key, true);

		}

		//WWW.LoadFromCacheOrDownload() will always be able to load from the cache bc the ease-in manually writes the cache to disk

		int cacheVersion = version;

		if(key == "scenes") {

			// The client version is folded into the cache version so a new client never reuses a
			// scenes bundle cached by an older one; e.g. a version int of 12 and bundle version 3
			// give 1203.
			cacheVersion = BeatniksVersion.FromString(Version.VERSION).ToInt() * 100 + version;

		}

		// Only one LoadFromCacheOrDownload runs at a time; the other bundles wait on this flag.
		while(isCaching) {

			yield return null;

		}

		// Every error exit below leaves isCaching true, so after a failure any bundles still
		// waiting never proceed; the run ends through the error flag instead.
		isCaching = true;

		using(WWW www = WWW.LoadFromCacheOrDownload("file:///" + cachePath, cacheVersion)) {

			while(!www.isDone) {

				chunkProgresses[bundleIndex] = 0.5f + www.progress * 0.5f;
				yield return new WaitForEndOfFrame();

			}

			chunkProgresses[bundleIndex] = 1.0f;
		
			//See if there's an error and delete if necessary
			if(www.error != null) {

				BeatniksDebugMgr.LogError("Cache download had an error:" + www.error);

				error = true;

				//Delete corrupt file
				Debug.Log(System.IO.File.Exists(cachePath));
				// Deleting the file forces a fresh download on the next run instead of hitting the
				// same bad file.
				System.IO.File.Delete(cachePath);
				Debug.Log(System.IO.File.Exists(cachePath));

				yield break;

			}

			try {

				AssetBundle bundle = www.assetBundle;

				assetBundles[key] = bundle;

				//Have to make sure the file actually got stored in cache properly!

				if(SaveData.Instance) {

					// The version is stored only after the bundle has loaded, so a failed load
					// leaves the old record and a retry downloads again.
					SaveData.Instance.GetDeviceData().SetAssetBundleVersion(key, version);

				}

			} catch(Exception ex) {

				Debug.LogException(ex);

				error = true;

				//Delete corrupt file
				System.IO.File.Delete(cachePath);

				yield break;

			}

		}

		isCaching = false;

		downloaded[bundleIndex] = true;

		// Bundle loading can leave large temporary allocations; collecting here trims the peak
		// before the next bundle loads.
		System.GC.Collect();

	}

	public T GetAsset<T>(string key, string name) where T : class {

		// Returns null until every bundle and song has finished, even if the requested bundle is
		// already loaded.
		if(!done) return null;

		AssetBundle bundle;

		if(assetBundles.TryGetValue(key, out bundle)) {

			return bundle.Load(name, typeof(T)) as T;

		} else {

			BeatniksDebugMgr.LogError("Unable to access asset bundle " + key);

		}

		return null;

	}

	public bool IsDone() {

		return done;

	}

	/// <summary>
	/// Index i must match the order of the songs file and stay below songData.Count, which sizes
	/// the song arrays.
	/// </summary>
	IEnumerator LoadSong(int i) {

		DataArray songsFile = DataMgr.Instance.GetFileArray("songs");
		DataArray songArr = songsFile.GetArray(i);
		string name = songArr.GetString(0);

		//Check cache
		string localPath = Application.persistentDataPath + "/Songs/" + songArr.GetTaggedString("path");

		if(System.IO.File.Exists(localPath) && SaveData.Instance.GetDeviceData().GetSongDownloadComplete(name)) {

			loadedSongs.Add(name);

			songDownloaded[i] = true;

			songChunkProgresses[i] = 1.0f;

			yield break;

		}

		if(!songData.ContainsKey(name)) {

			BeatniksDebugMgr.LogError("No data for song " + name);

			error = true;

			yield break;

		}

		//If cache download is forced and there's a mismatch this is a problem so just bail
		if(forceCache) {

			error = true;

			yield break;

		}

		//Wait for system downloader to finish
		string key = name;

		using(AndroidJavaClass javaClass = new AndroidJavaClass("com.ralravel.beatniks.BeatniksActivity")) {

			AndroidJavaObject javaActivity = javaClass.GetStatic<AndroidJavaObject>("context");
			AndroidJavaObject javaDownloader = javaActivity.Call<AndroidJavaObject>("getDownloader");

			//Wait until the download is complete
			while(!javaDownloader.Call<bool>("isDone", key) && !javaDownloader.Call<bool>("hadError", key)) {

				songChunkProgresses[i] = javaDownloader.Call<float>("getProgress", key);

				yield return new WaitForSeconds(UnityEngine.Random.Range(0.05f, 0.2f));
				javaDownloader.Call("updateStatus", key);

				songPausedChunks[i] = javaDownloader.Call<bool>("isPaused", key);

			}

			songChunkProgresses[i] = 1.0f;

			//Check for errors
			if(javaDownloader.Call<bool>("hadError", key)) {

				BeatniksDebugMgr.LogError("Java download had an error");

				error = true;

				if(javaDownloader.Call<bool>("hadDiskFullError", key)) {

					ioError = true;

				}

				yield break;

			}

		}

		loadedSongs.Add(name);

		songDownloaded[i] = true;

		SaveData.Instance.GetDeviceData().SetSongDownloadComplete(name, true);

	}

	IEnumerator LoadSongs() {

		for(int i = 0; i < songData.Count; ++i) {

			StartCoroutine(LoadSong(i));

		}

		yield break;

	}

	public bool HasLoadedSong(string name) {

		return loadedSongs.Contains(name);

	}

	public float GetProgress() {

		if(chunkSizes == null) {

			//Not all systems get here!!

			return 0.0f;

		}

		float totalProgress = 0.0f;
		float maxProgress = 0.0f;

		for(int i = 0; i < chunkSizes.Length; ++i) {

			maxProgress += chunkSizes[i];
			totalProgress += chunkProgresses[i] * chunkSizes[i];

		}

		for(int i = 0; i < songData.Count; ++i) {

			maxProgress += songChunkSize;
			totalProgress += songChunkProgresses[i] * songChunkSize;

		}

		// With no items maxProgress is 0 and the division yields NaN; chunkSizes always has 7
		// entries once loading starts, so this does not occur after LoadContent.
		float progress = totalProgress / maxProgress;

		//"fake" progress to disguise temporary progress inaccuracies
		return Mathf.Lerp(progress, fakeProgress, (0.125f));

	}

	public bool HadError() {

		return error;

	}

	public bool HadIOError() {

		return ioError;

	}

	/// <summary>
	/// True only between LoadContent and completion or the first error.
	/// </summary>
	public bool IsWorking() {

		return started && !done && !error;

	}

	public bool IsPaused() {

		return paused;

	}
}
