using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Manages scenes transitioning from one to another
/// </summary>
public class SceneMgr : MonoBehaviour
{
	/// <summary>
	/// Event args for the SceneAboutToSwitch event
	/// </summary>
	public class SceneAboutToSwitchArgs : EventArgs
	{
		private bool cancel;
		private String scene;
		private String newProposedScene = string.Empty;
		
		public SceneAboutToSwitchArgs(string scene)
		{
			this.scene = scene;
			cancel = false;
		}
		
		public void Cancel()
		{
			cancel = true;
		}
		
		public bool WasCanceled()
		{
			return cancel;
		}
		
		public String GetScene()
		{
			return scene;
		}
		
		public String GetNewProposedScene()
		{
			return newProposedScene;
		}

		/// <summary>
		/// Again this is to allow the scene switch to switch
		/// to another scene instead.  Only do this as a last
		/// resort, generally we want to switch scenes via the
		/// GoToScene message directly whenever possible.
		/// </summary>
		public void SetNewProposedScene(String newProposedScene)
		{
			this.newProposedScene = newProposedScene;
		}
	}
	
	public delegate void SceneAboutToSwitchHandler(object sender, SceneAboutToSwitchArgs args);
	
	/// <summary>
	/// Called just before we are going to switch scenes
	/// </summary>
	public event SceneAboutToSwitchHandler OnSceneAboutToSwitch;
	
	/// <summary>
	/// Called right after we have switched scenes
	/// </summary>
	public event DefaultHandler OnSceneSwitched;
	
	/// <summary>
	/// Called after a scene switch has been confirmed
	/// </summary>
	public event DefaultHandler OnSceneAboutToSwitchConfirmed;
	
	/// <summary>
	/// Called when loading state changes
	/// </summary>
	public event DefaultHandler OnLoadStateChanged;

	/// <summary>
	/// Private variables
	/// </summary>
	private DataArray sceneData;
	private Scene currentScene;

	private bool allowReload = false;

	private const int kMaxLoadedScenes = 20;
	
	private Dictionary<string, Scene> persistentScenes = new Dictionary<string, Scene>();
	private Dictionary<string, Scene> loadedScenes = new Dictionary<string, Scene>();
	private Scene[] sceneSlots = new Scene[kMaxLoadedScenes];
	private Dictionary<string, System.Collections.Generic.HashSet<string>> sceneGroups = new Dictionary<string, HashSet<string>>();

	private bool transitionInProgress = false;
	private string loadingEnqueuedScene = null;

	/// <summary>
	/// The name of the previous scene
	/// </summary>
	public string lastSceneType					{ get; private set; }

	/// <summary>
	/// The name of the current scene
	/// </summary>
	public string currentSceneType				{ get; private set; }

	/// <summary>
	/// Singleton accessor
	/// </summary>
	public static SceneMgr Instance				{ get; private set; }

	/// <summary>
	/// Called on object init
	/// </summary>
	void Awake()
	{
		// Last SceneMgr to wake becomes the singleton; OnDestroy only clears it if it still points
		// here.
		Instance = this;
		// Every Scene that finishes loading reports here, so slot assignment and activation happen
		// in OnSceneLoaded rather than in the load calls.
		Scene.OnSceneLoaded += new DefaultHandler(OnSceneLoaded);
	}
	
	/// <summary>
	/// Called on object destroy
	/// </summary>
	void OnDestroy()
	{
		Scene.OnSceneLoaded -= new DefaultHandler(OnSceneLoaded);
		
		if (Instance == this)
			Instance = null;
	}
	
	/// <summary>
	/// Called on object start up
	/// </summary>
	void Start ()
	{
		// load scene data
		this.sceneData = DataMgr.Instance.GetFileArray("scenes");

		DataArray scenes = this.sceneData.GetArrayWithTag("scenes");
		
		// fill scene group dictionary
		for(int i = 1; i < scenes.GetNumNodes(); ++i)
		{
			DataArray scene = scenes.GetArray(i);
			string type = scene.GetString(0);
			
			DataNode group = scene.GetTaggedDataNode("group");
			
			if(group != null)
			{
				string groupName = group.String();
				// A type listed under several groups is added to each, but GetSceneGroup returns
				// the first set that contains it.
				if(this.sceneGroups.ContainsKey(groupName))
				{
					this.sceneGroups[groupName].Add(type);
				}
				else
				{
					HashSet<string> set = new HashSet<string>();
					set.Add(type);
					this.sceneGroups.Add(groupName, set);
				}
			}
		}
		
		// go to the starting scene
		this.GoToScene(this.sceneData.GetTaggedString("starting_scene"));
	}

	/// <summary>
	/// Called every frame
	/// </summary>
	void Update ()
	{
	}
	
	/// <summary>
	/// Go to the given scene, sceneId represents type from scenes.xml
	/// </summary>
	public void GoToScene(string type)
	{
		// enqueue this call instead if we are in the middle of a scene
		if(transitionInProgress)
		{
			// Only the most recent request is kept; two calls during one transition leave just the
			// second.
			BeatniksDebugMgr.LogWarning("Scene transition enqueued");
			loadingEnqueuedScene = type;
			return;
		}
		
		// "last_scene" falls back to "city" when there is no previous scene or it was "title", so
		// back navigation never returns to the title.
		if(type == "last_scene")
		{
			if(lastSceneType == string.Empty || lastSceneType == null || lastSceneType == "title")
			{
				type = "city";
			}
			else
			{
				type = lastSceneType;
			}
		}

		BeatniksDebugMgr.Log(type);

		// Re-entering the current scene is ignored unless ReloadActiveScene has set allowReload.
		if(type == currentSceneType && !allowReload)
			return;
		
		// signal to any listeners that a new scene is about to be switched to and offer them the opportunity to cancel it
		if(OnSceneAboutToSwitch != null)
		{
			SceneAboutToSwitchArgs args = new SceneAboutToSwitchArgs(type);
			// A listener may cancel and propose a replacement; the replacement goes through the
			// full GoToScene path, including these listeners again.
			OnSceneAboutToSwitch(this, args);
			
			if(args.WasCanceled())
			{
				BeatniksDebugMgr.Log("Scene switch canceled");
				if (args.GetNewProposedScene() != null && args.GetNewProposedScene() != string.Empty) // this is to allow the scene switch to switch to a different scene than the one originally proposed
				{
					GoToScene(args.GetNewProposedScene());
				}
				return;
			}
		}

		// Set before the confirmed event and analytics so any GoToScene fired from those handlers
		// is enqueued instead of starting a second switch.
		transitionInProgress = true;

		// signal that the scene switch has been confirmed
		if(OnSceneAboutToSwitchConfirmed != null)
			OnSceneAboutToSwitchConfirmed(this, null);

		// track the scene switch
		Dictionary<string, object> analyticsParams = new Dictionary<string, object>();
		analyticsParams["origin_point"] = (currentSceneType == null) ? string.Empty : currentSceneType;
		analyticsParams["target_scene"] = type;
		Analytics.Instance.PostEvent("goto_scene", analyticsParams);
		
		// Scenes tagged in_back_hierarchy false are skipped as a "last" scene, so "last_scene"
		// returns past them. The tag defaults to true.
		if (type != currentSceneType && (currentSceneType == string.Empty || currentSceneType == null || sceneData.GetArrayWithTag("scenes").GetArrayWithTag(currentSceneType).GetTaggedBool("in_back_hierarchy", true)))
			lastSceneType = currentSceneType;
		
		currentSceneType = type;

		// set the context via Bugsnag
		Bugsnag.Context = type;

		// if the scene has already been loaded we don't need to re-load it, just send a message to it
		if (IsSceneLoaded(type))
		{
			// A scene already loaded never raises OnSceneLoaded, so transitionInProgress is
			// cleared here.
			this.UpdateActiveScene();
			transitionInProgress = false;
			if(!string.IsNullOrEmpty(loadingEnqueuedScene))
			{
				string nextScene = loadingEnqueuedScene;
				loadingEnqueuedScene = null;
				this.GoToScene(nextScene);
			}
		}
		// load the level (only adding for rhythm game play for now)
		else
		{
			this.LoadSceneAsync(type);
		}
	}

	/// <summary>
	/// Load a scene in to the scene slot provided
	/// </summary>
	private void LoadScene(string type)
	{
		DataArray scenes = this.sceneData.GetArrayWithTag("scenes");
		HashSet<string> sceneGroup = this.GetSceneGroup(type);

		// Loading any member loads the whole group; members already loaded are skipped.
		foreach(string sceneType in sceneGroup)
		{
			if(this.IsSceneLoaded(sceneType))
				continue;

			DataArray scene = scenes.GetArrayWithTag(sceneType);
			
			string file = scene.GetTaggedString("file");
			
			// Additive loading keeps the scenes already present; unloading is done separately by
			// UpdateActiveScene.
			Application.LoadLevelAdditive(file);
		}
	}
	
	/// <summary>
	/// Load a scene asynchronously. Only generally useful right
	/// after switching scenes.  Not to be used to load additive
	/// scenes asynchronously.
	/// </summary>
	private void LoadSceneAsync(string type)
	{
		// The old scene is hidden only when a loading screen exists to cover the gap.
		if (LoadingScreen.Instance)
		{
			LoadingScreen.Instance.Show();
			if(OnLoadStateChanged != null)
				OnLoadStateChanged(this, null);
			
			// disable the current level if we aren't persistent
			if (currentScene)
				currentScene.gameObject.SetActive(false);
		}

		DataArray scenes = this.sceneData.GetArrayWithTag("scenes");
		
		HashSet<string> sceneGroup = this.GetSceneGroup(type);
		
		foreach(string sceneType in sceneGroup)
		{
			if(this.IsSceneLoaded(sceneType))
				continue;

			DataArray scene = scenes.GetArrayWithTag(sceneType);
			
			string file = scene.GetTaggedString("file");
			
			// Completion is not awaited here; each loaded scene reports itself through
			// Scene.OnSceneLoaded.
			Application.LoadLevelAdditiveAsync(file);
		}
	}

	/// <summary>
	/// Find out if a scene of a given type has been loaded or not
	/// </summary>
	private bool IsSceneLoaded(string type)
	{
		return this.loadedScenes.ContainsKey(type);
	}
	
	/// <summary>
	/// Called when a scene has been loaded
	/// </summary>
	private void OnSceneLoaded(object sender, EventArgs args)
	{
		Scene scene = sender as Scene;

		// if this is a persistent scene just update it appropriately and don't claim a slot for it
		if (this.persistentScenes.ContainsKey(scene.sceneType))
		{
			scene.SetPersistentScene(true);
			scene.SetSceneActive (true);
			this.persistentScenes[scene.sceneType] = scene;
			return;
		}

		if(this.IsSceneLoaded(scene.sceneType))
		{
			BeatniksDebugMgr.LogError("Scene of type " + scene.sceneType + " already loaded");
			return;
		}
		
		// Registered before the slot search, so a scene that finds no free slot still counts as
		// loaded but keeps no slot.
		this.loadedScenes[scene.sceneType] = scene;
		
		// find an empty scene slot
		int i = 0;
		// Linear search for the first free slot among kMaxLoadedScenes (20).
		for(; i < kMaxLoadedScenes; ++i)
		{
			if(this.sceneSlots[i] == null)
				break;
		}
		
		// didn't find any free slots
		if(i >= kMaxLoadedScenes)
		{
			BeatniksDebugMgr.LogError("Not enough scene slots allocated to load the scene!");
			return;
		}
		
		// fill the scene into the slot
		this.sceneSlots[i] = scene;
		
		// Save this so we can free up the slot when done.
		// This will have little value until we have some
		// support for dynamically removing scenes.
		scene.sceneSlot = i;
		
		// scene orientation
		scene.transform.position = this.GetSlotPosition(i);
		
		// Only arrival of the target scene finishes the transition; other group members arriving
		// are just deactivated.
		if(this.currentSceneType == scene.sceneType)
		{
			// If this is the scene we are currently transitioning to, update it to be active and notify listeners about the change
			this.UpdateActiveScene();
			
			// hide loading screen
			if (LoadingScreen.Instance)
				LoadingScreen.Instance.Hide();

			if(OnLoadStateChanged != null)
				OnLoadStateChanged(this, null);
			
			// Cleared before the queued request is replayed so that request runs now instead of
			// being queued again.
			transitionInProgress = false;

			if(!string.IsNullOrEmpty(loadingEnqueuedScene))
			{
				// A queued request for the scene just reached is treated as a reload; GoToScene
				// alone would ignore it.
				if (loadingEnqueuedScene == currentSceneType)
				{
					this.ReloadActiveScene();
				}
				else
				{
					this.GoToScene(loadingEnqueuedScene);
				}
				loadingEnqueuedScene = null;
			}
		}
		else
		{
			// if this is any other scene than the one we are transitioning to we will just load it and then close it, since we don't need it right away
			scene.SetSceneActive(false);
		}
	}
	
	/// <summary>
	/// Unloads the scene (since it is loaded dynamically)
	/// </summary>
	private void UnloadScene(Scene scene)
	{
		// free up resources
		this.loadedScenes.Remove(scene.sceneType);
		// Relies on sceneSlot being set by OnSceneLoaded.
		this.sceneSlots[scene.sceneSlot] = null;
		
		scene.SetSceneActive (false);
		GameObject.Destroy(scene.gameObject);
	}
	
	/// <summary>
	/// Toggles existing scenes to be either active or inactive based on the
	/// scene we are trying to transition to.
	/// 
	/// Called by:
	/// 		OnSceneLoaded
	///			GoToScene
	/// </summary>
	private void UpdateActiveScene()
	{
		// Anything loaded outside the current scene's group is unloaded after the activation pass.
		HashSet<string> currentSceneGroup = this.GetSceneGroup(this.currentSceneType);
		
		HashSet<Scene> toBeDestroyed = new HashSet<Scene>();
		
		// activate / deactivate first since we shouldn't remove scenes with deactivate messages being
		// sent to them
		foreach(var pair in this.loadedScenes)
		{
			string sceneType = pair.Key;
			Scene scene = pair.Value;

			if(this.currentSceneType == sceneType)
			{
				scene.SetSceneActive(true);
				this.currentScene = scene;
			}
			else
			{
				scene.SetSceneActive(false);
			}
			
			if(!currentSceneGroup.Contains(sceneType))
				toBeDestroyed.Add(scene);
		}
		
		// Unloading happens in a second loop because UnloadScene removes from loadedScenes, which
		// cannot change while it is being enumerated.
		foreach(Scene scene in toBeDestroyed)
		{
			this.UnloadScene(scene);
		}
		
		// Runs on every switch, even when nothing was unloaded.
		Resources.UnloadUnusedAssets();
			
		// signal that we have switched scenes
		if(this.OnSceneSwitched != null)
		{
			this.OnSceneSwitched(this, null);
		}
	}

	/// <summary>
	/// Reloads the active scene
	/// </summary>
	public void ReloadActiveScene()
	{
		// hacky since we don't have a way yet to fully reload a scene, want to avoid calling unload directly so this is instead
		this.allowReload = true;
		// Unloading first removes the type from loadedScenes, so GoToScene takes the async load
		// path instead of only reactivating.
		this.UnloadScene(this.currentScene);
		this.GoToScene(this.currentSceneType);
		this.allowReload = false;
	}

	/// <summary>
	/// Returns the position that should be used for a given scene slot
	/// </summary>
	private Vector3 GetSlotPosition(int slot)
	{
		// The y term is multiplied by 0, so every slot sits at the origin.
		return new Vector3(0, 0 * slot, 0);
	}
	
	/// <summary>
	/// Gets the scene group for the scene type.  If the scene
	/// type isn't part of any groups, this returns a group
	/// consisting of only the provided scene.
	/// </summary>
	private HashSet<string> GetSceneGroup(string sceneType)
	{
		foreach(HashSet<string> sceneGroup in this.sceneGroups.Values)
		{
			if(sceneGroup.Contains(sceneType))
				return sceneGroup;
		}
		
		// if we didn't find a scene group just create one with a single element and return it
		HashSet<string> set = new HashSet<string>();
		set.Add(sceneType);
		return set;
	}
	
	/// <summary>
	/// Returns the current scene
	/// </summary>
	public Scene GetCurrentScene()
	{
		return currentScene;
	}
	
	/// <summary>
	/// Returns the type of the current scene
	/// </summary>
	public string GetCurrentSceneType()
	{
		return (currentSceneType == null) ? string.Empty : currentSceneType;
	}

	/// <summary>
	/// Load the persistent scenes
	/// </summary>
	public void LoadPersistentScenes()
	{
		DataArray scenes = this.sceneData.GetArrayWithTag("persistent_scenes");
		// Entries start at 1; index 0 is the tag.
		for (int i = 1 ; i < scenes.GetNumNodes() ; ++i)
		{
			string type = scenes.GetString(i);
			this.persistentScenes[type] = null;

			this.LoadScene(type);
		}
	}
}
