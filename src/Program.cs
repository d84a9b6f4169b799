using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

// The start: plays the host's part and no more. It builds the first scene around ApplicationLoader, holds the
// scene builder that Application.LoadLevel* call, and runs frames while it reads typed lines, the stand-in for
// the touch screen: frames N, tap PATH, press PATH, move PATH or DX DY, release, back, send PATH MESSAGE [ARG],
// pause, resume, scene TYPE, tree, quit.
// Engine scenes and prefabs are not written: where a job needs an object that a scene or prefab would have
// wired, the start gives it a blank placeholder carrying just the components that the code looks up.
public static partial class Program {
	// The game's singletons, each on its own inactive object that ApplicationLoader activates, in this order.
	static readonly Type[] singletons = {
		typeof(DataMgr), typeof(SaveData), typeof(TimeMgr), typeof(TextDataMgr), typeof(SkinMgr), typeof(EventMgr),
		typeof(Analytics), typeof(EffectsMgr), typeof(FocusMgr), typeof(InputFilter), typeof(UnlockMgr), typeof(CheatMgr),
		typeof(InventoryMgr), typeof(XPMgr), typeof(BeatnikDataMgr), typeof(BeatnikMgr), typeof(PetcareMgr),
		typeof(CookingMgr), typeof(EvolutionMgr), typeof(TaskMgr), typeof(TimedEventMgr), typeof(NotificationMgr),
		typeof(AchievementMgr), typeof(GameServicesMgr), typeof(DingoMgr), typeof(OTAAssetMgr), typeof(FriendDataMgr),
		typeof(NewsfeedMgr), typeof(LeaderboardMgr), typeof(BeatniksIAPMgr), typeof(BeatniksFacebookMgr),
		typeof(BeatniksTwitterMgr), typeof(BeatniksChartboostMgr), typeof(BeatniksHelpshiftMgr), typeof(AudioMgr),
		typeof(MasterMusicPlayer), typeof(SongCreditor), typeof(GenreListenCounter), typeof(GenreDataMgr),
		typeof(BeatClock), typeof(MiningMgr), typeof(OrientationMgr), typeof(TitleClickSFX), typeof(InitializePlatforms),
	};

	// Each scene type's own scripts and placeholders, made on the scene's root object beside Scene (inactive until done).
	static readonly Dictionary<string, Action<GameObject>> sceneBuilders = new Dictionary<string, Action<GameObject>> {
		{ "loading_screen", root => root.AddComponent<LoadingScreen>() },
		{ "intro", root => {
			root.AddComponent<AudioSource>();
			root.AddComponent<Animator>();
			root.AddComponent<IntroCutscene>();
		} },
		{ "credits", root => {
			TextMesh text = Placeholder<TextMesh>("CreditsText", root.transform);
			text.gameObject.AddComponent<MeshRenderer>();
			root.AddComponent<Credits>().creditsText = text;
		} },
	};

	// Each area of the game adds its scenes' builders and the HUD screens it needs (Program.<Area>.cs).
	static partial void AddTitleScenes();
	static partial void AddSaveScenes();
	static partial void AddPetScenes();
	static partial void AddCityScenes();
	static partial void AddProgressScenes();
	static partial void AddMusicScenes();
	static partial void AddMinigameScenes();
	static partial void AddMineScenes();
	static partial void AddSocialScenes();
	static partial void SetUpTitleHud(HUDMgr hud);
	static partial void SetUpSaveHud(HUDMgr hud);
	static partial void SetUpPetHud(HUDMgr hud);
	static partial void SetUpCityHud(HUDMgr hud);
	static partial void SetUpProgressHud(HUDMgr hud);
	static partial void SetUpMusicHud(HUDMgr hud);
	static partial void SetUpMinigameHud(HUDMgr hud);
	static partial void SetUpMineHud(HUDMgr hud);
	static partial void SetUpSocialHud(HUDMgr hud);

	static Program() {
		AddTitleScenes();
		AddSaveScenes();
		AddPetScenes();
		AddCityScenes();
		AddProgressScenes();
		AddMusicScenes();
		AddMinigameScenes();
		AddMineScenes();
		AddSocialScenes();
	}

	public static int Main(string[] args) {
		int framesAtEnd = args.Length > 0 ? int.Parse(args[0]) : 0;
		GameServer server = null;
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER_URL"))) {
			server = GameServer.Start();
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
		}
		Boot();
		string line;
		bool quit = false;
		while (!quit && (line = Console.ReadLine()) != null) quit = !Command(line);
		if (!quit) UnityHost.Step(framesAtEnd);
		Quit();
		if (server != null) server.Dispose();
		return 0;
	}

	// Starts the game as the player's device would: the first scene is loaded.
	public static void Boot() {
		UnityHost.SceneBuilder = BuildScene;
		BuildScene("main", false);
	}

	// The scene builder: makes the objects of a scene file.
	public static void BuildScene(string name, bool additive) {
		if (name == "main") {
			BuildFirstScene();
			return;
		}
		string type = SceneTypeOfFile(name);
		if (type == null) {
			Debug.LogError("Scene '" + name + "' has no builder");
			return;
		}
		var root = new GameObject(name);
		root.SetActive(false);
		Scene scene = root.AddComponent<Scene>();
		scene.sceneType = type;
		scene.sceneCam = Placeholder<Camera>(name + "Camera", root.transform, cam => cam.tag = "MainCamera");
		Action<GameObject> build;
		if (sceneBuilders.TryGetValue(type, out build)) build(root);
		root.SetActive(true);
	}

	// The scene type whose "file" in the "scenes" data is this scene file.
	static string SceneTypeOfFile(string file) {
		DataArray scenes = DataMgr.Instance.GetFileArray("scenes").GetArrayWithTag("scenes");
		for (int i = 1; i < scenes.GetNumNodes(); i++) {
			DataArray scene = scenes.GetArray(i);
			if (scene.GetTaggedString("file") == file) return scene.GetString(0);
		}
		return null;
	}

	static void BuildFirstScene() {
		var activateOnLoad = new List<GameObject>();
		foreach (Type type in singletons) {
			var holder = new GameObject(type.Name);
			holder.SetActive(false);
			SceneDefaults(holder.AddComponent(type));
			activateOnLoad.Add(holder);
		}
		activateOnLoad.Add(BuildHud());
		var sceneMgr = new GameObject("SceneMgr");
		sceneMgr.SetActive(false);
		sceneMgr.AddComponent<SceneMgr>();
		activateOnLoad.Add(sceneMgr);
		Make<ApplicationLoader>("ApplicationLoader", loader => loader.activateOnLoad = activateOnLoad);
	}

	// A scene file never holds a public list as null: Unity deserializes it empty.
	static void SceneDefaults(Component c) {
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			if (f.GetValue(c) == null && f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
				f.SetValue(c, Activator.CreateInstance(f.FieldType));
	}

	// The HUD and its UI roots, as the main scene would hold them: blank placeholders with the components the code looks up.
	static GameObject BuildHud() {
		var go = new GameObject("HUDMgr");
		go.SetActive(false);
		HUDMgr hud = go.AddComponent<HUDMgr>();
		Transform t = go.transform;
		hud.uiCamera = Placeholder<Camera>("UICamera", t);
		hud.uiRoot = Blank("UIRoot", t);
		hud.dialogRoot = Placeholder<UIPanel>("DialogRoot", t).gameObject;
		hud.toastRoot = Placeholder<DialogUIParent>("ToastRoot", t, r => r.enqueueChildren = true);
		hud.uiTutorialArrowRoot = Placeholder<UIPanel>("UITutorialArrowRoot", t).gameObject;
		hud.uiTutorialArrowRoot.AddComponent<UITutorialArrowRoot>();
		hud.worldTutorialArrowRoot = Blank("WorldTutorialArrowRoot", t);
		hud.xpTarget = Blank("XPTarget", t);
		hud.currencyTarget = Blank("CurrencyTarget", t);
		hud.currencyParent = Blank("CurrencyParent", t);
		hud.newTaskIndicator = Blank("NewTaskIndicator", t);
		// The newsfeed button carries the indicator; the settings (newsfeed) and leaderboards screens hold the focus while open.
		hud.newNewsfeedIndicator = Blank("NewNewsfeedIndicator", Button("NewsfeedButton", t, hud, "OpenSettings").transform, false);
		hud.settingsUI = Blank("SettingsUI", t, false);
		hud.settingsUI.AddComponent<Focusable>().layer = 10;
		Button("CloseButton", hud.settingsUI.transform, hud, "CloseSettings").AddComponent<CloseButton>();
		hud.leaderboardsUI = Blank("LeaderboardsUI", t, false);
		hud.leaderboardsUI.AddComponent<Focusable>().layer = 10;
		Button("CloseButton", hud.leaderboardsUI.transform, hud, "CloseLeaderboards").AddComponent<CloseButton>();
		hud.leaderboardRankLabel = Placeholder<UILabel>("Rank", hud.leaderboardsUI.transform);
		hud.taskList = Blank("TaskList", t, false);
		hud.xpAndCurrencyPanel = Placeholder<UIPanel>("XPAndCurrencyPanel", t);
		hud.petcarePanel = Placeholder<UIPanel>("PetcarePanel", t);
		hud.xpMeter = Placeholder<Unlockable>("XPMeter", t);
		hud.happinessMeter = Placeholder<Unlockable>("HappinessMeter", t);
		hud.fullnessMeter = Placeholder<Unlockable>("FullnessMeter", t);
		hud.cleanlinessMeter = Placeholder<Unlockable>("CleanlinessMeter", t);
		hud.minigameHUD = Placeholder<Unlockable>("MinigameHUD", t, m => m.gameObject.SetActive(false));
		hud.positiveDialogPrefab = DialogPrefab("PositiveDialog", t);
		hud.positiveChoicePrefab = DialogPrefab("PositiveChoiceDialog", t);
		hud.negativeDialogPrefab = DialogPrefab("NegativeDialog", t);
		hud.negativeChoicePrefab = DialogPrefab("NegativeChoiceDialog", t);
		hud.rateUsPrefab = DialogPrefab("RateUsDialog", t);
		hud.visitStorePrefab = DialogPrefab("VisitStoreDialog", t);
		hud.toastPrefab = Prefab<ToastUI>("Toast", t, toast => {
			toast.text = Placeholder<UILabel>("Text", toast.transform);
			toast.icon = Placeholder<UITexture>("Icon", toast.transform);
		}).gameObject;
		SetUpTitleHud(hud);
		SetUpSaveHud(hud);
		SetUpPetHud(hud);
		SetUpCityHud(hud);
		SetUpProgressHud(hud);
		SetUpMusicHud(hud);
		SetUpMinigameHud(hud);
		SetUpMineHud(hud);
		SetUpSocialHud(hud);
		return go;
	}

	// A generic dialog prefab with its labels and buttons; above the HUD's screens in focus while open.
	internal static GameObject DialogPrefab(string name, Transform parent) {
		return Prefab<GenericDialogUI>(name, parent, d => {
			Transform t = d.transform;
			d.gameObject.AddComponent<Focusable>().layer = 20;
			d.titleObj = Blank("Title", t);
			d.titleText = Placeholder<UILabel>("TitleText", d.titleObj.transform);
			d.descText = Placeholder<UILabel>("DescText", t);
			d.tex = Placeholder<UITexture>("Texture", t);
			d.leftButton = Button("LeftButton", t, d, "LeftButtonClicked");
			d.leftText = Placeholder<UILabel>("Text", d.leftButton.transform);
			d.rightButton = Button("RightButton", t, d, "RightButtonClicked");
			d.rightText = Placeholder<UILabel>("Text", d.rightButton.transform);
			d.centerButton = Button("CenterButton", t, d, "CenterButtonClicked");
			d.centerText = Placeholder<UILabel>("Text", d.centerButton.transform);
			d.helpButton = Button("HelpButton", t, d, "HelpClicked");
			d.closeButton = Button("CloseButton", t, d, "CloseClicked");
		}).gameObject;
	}

	// A button whose click calls the named method of target, as NGUI's inspector wires it.
	internal static GameObject Button(string name, Transform parent, MonoBehaviour target, string method) {
		return Placeholder<UIButton>(name, parent, b => b.onClick.Add(new EventDelegate(target, method))).gameObject;
	}

	// Makes an object carrying T with its inspector fields set before Awake, as a scene file would.
	public static T Make<T>(string name, Action<T> setup = null, Transform parent = null) where T : Component {
		T component = Placeholder(name, parent, setup);
		component.gameObject.SetActive(true);
		return component;
	}

	// An inactive object carrying T: a prefab for Instantiate, which activates its copies.
	internal static T Prefab<T>(string name, Transform parent, Action<T> setup) where T : Component {
		GameObject go = UnityHost.AsPrefab(new GameObject(name));
		go.transform.parent = parent;
		T component = go.GetComponent<T>() ?? go.AddComponent<T>();
		setup(component);
		return component;
	}

	// A blank placeholder carrying T, made under parent (its activity follows the parent's).
	internal static T Placeholder<T>(string name, Transform parent, Action<T> setup = null) where T : Component {
		var go = new GameObject(name);
		go.SetActive(false);
		if (parent != null) go.transform.parent = parent;
		T component = go.AddComponent<T>();
		if (setup != null) setup(component);
		if (parent != null) go.SetActive(true);
		return component;
	}

	// A singleton's component, on its holder object among the roots (inactive while the HUD is built).
	internal static T Singleton<T>() where T : Component {
		return UnityHost.Roots().Select(root => root.GetComponent<T>()).First(c => c != null);
	}

	internal static GameObject Blank(string name, Transform parent, bool active = true) {
		var go = new GameObject(name);
		go.SetActive(active);
		go.transform.parent = parent;
		return go;
	}

	// Runs one typed line; returns false on quit.
	public static bool Command(string line) {
		// A word in double quotes may hold spaces ("Root/Active Platforms").
		string[] words = System.Text.RegularExpressions.Regex.Replace(line.Trim(), "\"([^\"]*)\"", m => m.Groups[1].Value.Replace(' ', '\0'))
			.Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries).Select(w => w.Replace('\0', ' ')).ToArray();
		if (words.Length == 0) return true;
		int frames = 1;
		switch (words[0]) {
			case "frames" when words.Length == 1 || int.TryParse(words[1], out frames):
				UnityHost.Step(frames);
				break;
			case "move" when words.Length > 2:
				if (!float.TryParse(words[1], out float dx) || !float.TryParse(words[2], out float dy)) goto default;
				UnityHost.Move(new Vector3(dx, dy, 0f));
				break;
			case "tap":
			case "press":
			case "move":
			case "send":
				GameObject target = words.Length > 1 ? UnityHost.FindPath(words[1]) : null;
				if (target == null) Console.WriteLine("no active object at " + (words.Length > 1 ? words[1] : "(none)"));
				else if (words[0] == "move") UnityHost.MoveTo(target);
				else if (words[0] == "send") { if (words.Length > 2) target.SendMessage(words[2], words.Length > 3 ? words[3] : null, SendMessageOptions.DontRequireReceiver); }
				else if (!(words[0] == "tap" ? UnityHost.Tap(target) : UnityHost.Press(target))) Console.WriteLine("can't touch " + words[1] + ": its collider is off");
				break;
			case "release":
				UnityHost.Release();
				break;
			case "back":
				UnityHost.Back();
				break;
			case "pause":
			case "resume":
				UnityHost.SendApplicationMessage("OnApplicationPause", words[0] == "pause");
				break;
			case "scene":
				if (words.Length < 2) break;
				// As on the device, the first frame (SceneMgr's Start reads the scenes data) runs before the player can act.
				if (Time.frameCount == 0) UnityHost.Step(1);
				if (DataMgr.Instance.GetFileArray("scenes").GetArrayWithTag("scenes").GetArrayWithTag(words[1]) == null) goto default;
				SceneMgr.Instance.GoToScene(words[1]);
				break;
			case "tree":
				Console.Write(UnityHost.Tree());
				break;
			case "quit":
				return false;
			default:
				Console.WriteLine("unknown command: " + line.Trim());
				break;
		}
		return true;
	}

	// The program's end: the scripts hear OnApplicationQuit.
	public static void Quit() {
		UnityHost.SendApplicationMessage("OnApplicationQuit");
	}
}
