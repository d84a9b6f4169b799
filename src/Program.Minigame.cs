/*
 * Registers the builders for the arcade scene and four minigame scenes, keyed by scene name, and
 * gives the HUD its minigame UI and leaderboard entries. Each builder adds a game's manager
 * components to the scene root and fills their inspector fields with named placeholder children
 * and prefabs. AddMinigame is the shared step for the game scenes: it makes the pet's spot, the
 * configured Minigame and the results screen, and it returns that Minigame for managers that need
 * it. AddMinigame and BuildBounce expect the root to already carry a Scene, and BuildBounce also
 * expects that Scene to have a sceneCam. The arcade builds one button per game through
 * ArcadeButton, which ties each button's tag to its scene and unlock. Hot Diggity's course and
 * target prefabs go into prefab pools that its obstacle spawner draws from.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// The arcade and the minigame scenes: each minigame scene holds its Minigame (dtaTag, session mode, results screen
// prefab) beside its manager, with the placeholders their inspector fields name. The minigame HUD gets the MinigameUI
// that HUDMgr puts away when the results come up.
public static partial class Program {
	/// <summary>
	/// The keys are scene names. Hot Diggity's scene is "omg", while its tag, dtaTag and
	/// leaderboard are "hotdiggity", which matches the last ArcadeButton call in BuildArcade.
	/// </summary>
	static partial void AddMinigameScenes() {
		sceneBuilders["arcade"] = BuildArcade;
		sceneBuilders["bounce"] = BuildBounce;
		sceneBuilders["highfiveparty"] = BuildHighFiveParty;
		sceneBuilders["whatthatsong"] = BuildWhatThatSong;
		sceneBuilders["omg"] = BuildHotDiggity;
	}

	/// <summary>
	/// These tags double as dtaTags and leaderboard names. SetUpMinigameHud turns each tag into one
	/// leaderboard entry, in this order.
	/// </summary>
	static readonly string[] minigameTags = { "bounce", "highfiveparty", "whatthatsong", "wheelofstuff", "hotdiggity" };

	static partial void SetUpMinigameHud(HUDMgr hud) {
		hud.minigameHUD.gameObject.AddComponent<MinigameUI>();
		// The games' Google Play leaderboards, by the high score names that LeaderboardMgr submits under.
		GameServicesMgr services = Singleton<GameServicesMgr>();
		// The list is filled only when it is still null, so a list that was set earlier is kept as
		// it is. ConvertAll makes one entry per tag, five in all; for example "bounce" gets
		// GooglePlayID "leaderboard_bounce".
		if (services.Leaderboards == null)
			services.Leaderboards = Array.ConvertAll(minigameTags, tag => new GameServicesMgr.LeaderboardEntry {
				BeatniksID = Minigame.GetHighScoreProfileIntName(tag), GooglePlayID = "leaderboard_" + tag });
	}

	// The arcade's screen: a button for each game (its unlock, its buff timer, its event blinger) and the event
	// leaderboard button; in the scene, the rewarded video button, paid out through the arcade's own Minigame (not a
	// minigame session).
	static void BuildArcade(GameObject root) {
		Transform t = root.transform;
		// This Minigame gets no dtaTag and does not set isActuallyAMinigame, unlike the ones made
		// by AddMinigame. The rewarded video button at the end of the method is given this
		// instance.
		Minigame minigame = root.AddComponent<Minigame>();
		// ArcadeUI is built as a prefab, and the GameObject of the result is stored as the
		// Arcade's arcadeHUD.
		root.AddComponent<Arcade>().arcadeHUD = Prefab<ArcadeUI>("ArcadeUI", t, ui => {
			// The UIPanel is added in the setup callback, on the scroll view's own object, which
			// is where NGUI's UIScrollView looks for its panel.
			ui.scrollView = Placeholder<UIScrollView>("ScrollView", ui.transform, s => s.gameObject.AddComponent<UIPanel>());
			ui.buttonDragScrollView = ui.scrollView.gameObject.AddComponent<UIDragScrollView>();
			// The grid is a child of the scroll view, so the buttons added below scroll with it,
			// in the order of the calls.
			ui.buttonGrid = Placeholder<UIGrid>("Grid", ui.scrollView.transform);
			// The arguments are the object name, the tag and the scene name. Only Hot Diggity's
			// tag and scene differ from each other.
			ArcadeButton(ui.buttonGrid.transform, "Bounce", "bounce", "bounce");
			ArcadeButton(ui.buttonGrid.transform, "HighFiveParty", "highfiveparty", "highfiveparty");
			ArcadeButton(ui.buttonGrid.transform, "WhatThatSong", "whatthatsong", "whatthatsong");
			ArcadeButton(ui.buttonGrid.transform, "WheelOfStuff", "wheelofstuff", "wheelofstuff");
			ArcadeButton(ui.buttonGrid.transform, "HotDiggity", "hotdiggity", "omg");
			ui.eventButton = Button("EventButton", ui.transform, ui, "OpenEventLeaderboard");
		}).gameObject;
		Placeholder<RewardedVideoButton>("VideoButton", t, b => b.minigame = minigame);
	}

	// A game's button: unlocked by the game's own unlock, the pet's care and the arcade's event unlock.
	static void ArcadeButton(Transform grid, string name, string tag, string scene) {
		// minigame and leaderboardName both take the tag, while minigameSceneName takes the scene
		// that GoToMinigame is meant to load.
		Placeholder<MinigameButton>(name, grid, b => {
			Transform t = b.transform;
			b.minigame = tag;
			b.minigameSceneName = scene;
			b.leaderboardName = tag;
			b.buffIndicator = Placeholder<Animator>("BuffIndicator", t);
			b.buffTimeLabel = Placeholder<UILabel>("BuffTime", t);
			b.eventBlinger = Blank("EventBlinger", t);
			AndUnlockable unlock = b.gameObject.AddComponent<AndUnlockable>();
			unlock.unlockName = "scene_" + scene;
			// The list starts with the button's own unlockName, for example "scene_omg" for Hot
			// Diggity, followed by the pet care lock and the arcade's event unlock.
			unlock.unlockNames = new[] { unlock.unlockName, "minigame_petcare_lock", "birds_arcade" };
			// A click calls GoToMinigame on this MinigameButton.
			b.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(b, "GoToMinigame"));
			Placeholder<UIDragScrollView>("Drag", t);
			Button("LeaderboardButton", t, b, "OpenLeaderboard");
		});
	}

	// The Minigame of a minigame scene, with its results screen, and the pet's place in the scene.
	static Minigame AddMinigame(GameObject root, string tag, Minigame.ResultsMode mode) {
		// GetComponent<Scene>() is used without a null check, so the root must already carry a
		// Scene. beatnikTrans is created here at the root's origin, so any builder that moves the
		// pet has to call this method first.
		root.GetComponent<Scene>().beatnikTrans = Blank("BeatnikPosition", root.transform).transform;
		Minigame m = root.AddComponent<Minigame>();
		m.dtaTag = tag;
		// isActuallyAMinigame and resultsMode are what set a game scene's Minigame apart from the
		// arcade's unconfigured one.
		m.isActuallyAMinigame = true;
		m.resultsMode = mode;
		m.leaderboardId = tag;
		// The scene's materials that take the pet's colours.
		Placeholder<PlayerBeatNikShader>("PetColours", root.transform, s => s.materialsToShade = new[] { BlankMaterial("pet_colours", s.transform) });
		m.resultsScreenPrefab = Prefab<MinigameResultsUI>("MinigameResults", root.transform, r => {
			Transform t = r.transform;
			r.gameObject.AddComponent<UIWidget>();
			// Each text field is a one-element array that holds a single label.
			r.currencyText = new[] { Placeholder<UILabel>("Currency", t) };
			r.xpText = new[] { Placeholder<UILabel>("XP", t) };
			r.scoreText = new[] { Placeholder<UILabel>("Score", t) };
			r.highScoreText = new[] { Placeholder<UILabel>("HighScore", t) };
			r.currencyIconGainLayout = Placeholder<UI2DSprite>("CurrencyIconGain", t);
			r.currencyIconNoGainLayout = Placeholder<UI2DSprite>("CurrencyIconNoGain", t);
			r.gainXPLayout = Blank("GainXPLayout", t);
			r.noGainXPLayout = Blank("NoGainXPLayout", t);
			// One group of pips for each count of plays left, up to five.
			r.xpSources = new MinigameResultsUI.XPBlobGroup[5];
			// Group n is stored at index n - 1 and has n pips. For example, n = 3 gives Pip3_0,
			// Pip3_1 and Pip3_2, and its poofBlob is Pip3_2, the last of them. That makes fifteen
			// pips in all, every one under gainXPLayout.
			for (int n = 1; n <= 5; n++) {
				var group = new MinigameResultsUI.XPBlobGroup { blobs = new Transform[n] };
				for (int i = 0; i < n; i++) group.blobs[i] = Blank("Pip" + n + "_" + i, r.gainXPLayout.transform).transform;
				group.poofBlob = group.blobs[n - 1];
				r.xpSources[n - 1] = group;
			}
			// The XP blob prefab is parented to the scene root rather than to the results screen.
			r.xpBlobPrefab = Prefab<Animator>("XPBlob", root.transform, a => { }).gameObject;
			r.exitButton = Button("ExitButton", t, r, "Exit");
			r.replayButton = Button("ReplayButton", t, r, "Reset");
			// The DisableButton's background is a child of the replay button, and its extra sprite
			// and collider lists are empty.
			DisableButton disable = r.replayButton.AddComponent<DisableButton>();
			disable.buttonBackground = Placeholder<UI2DSprite>("Background", r.replayButton.transform);
			disable.additionalSprites = new UI2DSprite[0];
			disable.additionalColliders = new Collider[0];
			r.adButton = Button("AdButton", t, r, "AdButtonPressed");
			r.eventBlinger = Blank("EventBlinger", t);
			Button("LeaderboardButton", t, r, "OpenLeaderboard");
		}).gameObject;
		// The caller gets the Minigame back to hand to its manager. HighFiveParty and Hot Diggity
		// use it; Bounce and What's That Song ignore it.
		return m;
	}

	// Bounce: the pet jumps from beat to beat on platforms the player turns on. The intro animation's end event calls
	// BounceMgr.IntroAnimFinished.
	static void BuildBounce(GameObject root) {
		Transform t = root.transform;
		Camera cam = root.GetComponent<Scene>().sceneCam;
		// The MainCamera tag lets Camera.main find this camera. At z = -10 it sits in front of the
		// origin, where the scene's objects are placed.
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0f, 0f, -10f);
		root.AddComponent<AudioSource>();
		// This must run before the next line, because the next line moves the beatnikTrans that
		// this call creates.
		AddMinigame(root, "bounce", Minigame.ResultsMode.kManualSession);
		// The pet waits below the screen's middle, where the platforms are tapped (BounceMgr takes each hit as a platform's part).
		root.GetComponent<Scene>().beatnikTrans.localPosition = new Vector3(0f, -3f, 0f);
		root.AddComponent<BounceLevel>();
		root.AddComponent<BounceScoreMgr>();
		BounceMgr mgr = root.AddComponent<BounceMgr>();
		// There is one prefab per platform kind. Each sliding kind gets an axis: (1,0) sideways,
		// (0,1) up, (0,-1) down. The tap platform's setup is empty.
		mgr.mTouchablePlatformPrefab = BouncePlatformPrefab<BounceTouchablePlatform>("TapPlatform", t, p => { });
		mgr.mSlidablePlatformPrefab = BouncePlatformPrefab<BounceSlidablePlatform>("SlidePlatform", t, p => p.axis = new Vector2(1f, 0f));
		mgr.mUpSlidablePlatformPrefab = BouncePlatformPrefab<BounceSlidablePlatform>("SlideUpPlatform", t, p => p.axis = new Vector2(0f, 1f));
		mgr.mDownSlidablePlatformPrefab = BouncePlatformPrefab<BounceSlidablePlatform>("SlideDownPlatform", t, p => p.axis = new Vector2(0f, -1f));
		mgr.scoreUI = Placeholder<TextMesh>("Score", t);
		mgr.lifeRoot = Blank("Lives", t).transform;
		// Copies of the Life prefab are meant to go under Lives, 0.5 units apart, and switch
		// between life_on and life_off.
		mgr.lifePrefab = Prefab<Animator>("Life", t, a => { }).gameObject;
		mgr.lifeSpacing = 0.5f;
		mgr.lifeOnAnim = "life_on";
		mgr.lifeOffAnim = "life_off";
		mgr.halfStars = Blank("HalfStars", t);
		mgr.quarterStars = Blank("QuarterStars", t);
		mgr.eighthStars = Blank("EighthStars", t);
		// The intro animator sits on the scene root itself.
		mgr.introAnimator = root.AddComponent<Animator>();
		mgr.introAnimName = "bounce_intro";
		UnityHost.AddStateEvent(mgr.introAnimator, mgr.introAnimName, 1f, "IntroAnimFinished");
		mgr.pickASongPuff = Blank("PickASong", t);
		mgr.pickASongText = Placeholder<TextMesh>("Text", mgr.pickASongPuff.transform);
		mgr.perfectPoof = Placeholder<ParticleSystem>("PerfectPoof", t);
		mgr.nowBar = Placeholder<Animator>("NowBar", t);
		mgr.nowBarAnim = "now_bar_hit";
		// The now bar's fill is a separate object whose child Fill animator plays now_bar_fill,
		// beside the NowBar animator that plays now_bar_hit.
		Placeholder<BounceNowBar>("NowBarFill", t, b => { b.animator = Placeholder<Animator>("Fill", b.transform); b.animName = "now_bar_fill"; });
		mgr.fadeOut = Placeholder<SpriteRenderer>("FadeOut", t);
		// The multiplier's TextMesh and its animator share the Text child of Multiplier, so the
		// four multiplier states play on the text object itself.
		mgr.multiplierUI = Placeholder<TextMesh>("Text", Blank("Multiplier", t).transform);
		mgr.multiplierAnimator = mgr.multiplierUI.gameObject.AddComponent<Animator>();
		mgr.multiplierIdleAnim = "multiplier_idle";
		mgr.multiplierIncreaseAnim = "multiplier_increase";
		mgr.multiplierMaxAnim = "multiplier_max";
		mgr.multiplierMaxIdleAnim = "multiplier_max_idle";
		mgr.failStateAnimator = Placeholder<Animator>("FailState", t);
		mgr.failStateOffAnim = "fail_off";
		mgr.failStatePlayAnim = "fail_play";
		Placeholder<BouncePeak>("Peak", t, p => { p.animator = p.gameObject.AddComponent<Animator>(); p.introAnim = "peak_intro"; p.outroAnim = "peak_outro"; });
		// The player's Body is a child transform that is separate from the object that carries the
		// jump and fall animator.
		Placeholder<BouncePlayer>("Player", t, p => {
			p.animator = p.gameObject.AddComponent<Animator>();
			p.jumpAnim = "jump";
			p.fallAnim = "fall";
			p.body = Blank("Body", p.transform).transform;
		});
	}

	// A platform: its sprite and sound, and a collider on a child, where BounceMgr's touches look for it.
	static GameObject BouncePlatformPrefab<T>(string name, Transform parent, Action<T> setup) where T : BouncePlatform {
		// The shared parts are added before setup(p) runs, so the per-kind callback can read or
		// override sprite, mAnimator and the audio source.
		return Prefab<T>(name, parent, p => {
			p.gameObject.AddComponent<AudioSource>();
			p.sprite = p.gameObject.AddComponent<SpriteRenderer>();
			p.mAnimator = p.gameObject.AddComponent<Animator>();
			// The collider sits on a child, sized 1 by 0.6 by 1, not on the platform object
			// itself.
			Placeholder<BoxCollider>("Collider", p.transform, c => c.size = new Vector3(1f, 0.6f, 1f));
			setup(p);
		}).gameObject;
	}

	// High Five Party: eight hands, four of them raised a bar.
	static void BuildHighFiveParty(GameObject root) {
		Transform t = root.transform;
		root.AddComponent<AudioSource>();
		// High Five Party is the only game here that uses kAutoSession. The returned Minigame is
		// passed on to party.minigame.
		Minigame minigame = AddMinigame(root, "highfiveparty", Minigame.ResultsMode.kAutoSession);
		HighFiveParty party = root.AddComponent<HighFiveParty>();
		party.minigame = minigame;
		party.promptText = Placeholder<TextMesh>("Prompt", t);
		party.streakText = Placeholder<TextMesh>("Streak", t);
		// Each sound list holds one clip made in code with AudioClip.Create: 1 sample, 1 channel,
		// 44100 Hz, not streamed.
		party.slap = new[] { AudioClip.Create("slap", 1, 1, 44100, false) };
		party.win = new[] { AudioClip.Create("win", 1, 1, 44100, false) };
		party.lose = new[] { AudioClip.Create("lose", 1, 1, 44100, false) };
		party.animator = Placeholder<Animator>("Party", t);
		party.lightGroupA = Blank("LightsA", t);
		party.lightGroupB = Blank("LightsB", t);
		party.currencySpawnTrans = Blank("CurrencySpawn", t).transform;
		party.musicPlayerButton = Button("MusicPlayerButton", t, party, "OpenMusicPlayer");
		// The array has eight hands, Hand0 to Hand7. Each one has a BoxCollider on its own object,
		// an animator, and Correct and Wrong mesh children.
		party.targets = new HighFivePartyTarget[8];
		for (int i = 0; i < party.targets.Length; i++) {
			party.targets[i] = Placeholder<HighFivePartyTarget>("Hand" + i, t, h => {
				h.gameObject.AddComponent<BoxCollider>();
				h.animator = h.gameObject.AddComponent<Animator>();
				h.correctHand = Placeholder<MeshRenderer>("Correct", h.transform);
				h.wrongHand = Placeholder<MeshRenderer>("Wrong", h.transform);
			});
		}
	}

	// What's That Song: the question, four answer buttons and the replay control.
	static void BuildWhatThatSong(GameObject root) {
		Transform t = root.transform;
		root.AddComponent<AudioSource>();
		AddMinigame(root, "whatthatsong", Minigame.ResultsMode.kManualSession);
		WhatThatSong wts = root.AddComponent<WhatThatSong>();
		wts.questionLabel = Placeholder<TextMesh>("Question", t);
		wts.streakText = Placeholder<TextMesh>("Score", t);
		wts.animator = Placeholder<Animator>("Lights", t);
		wts.strikesAnimator = Placeholder<Animator>("Strikes", t);
		// There are four strike states, indexed 0 to 3, all played on the Strikes animator.
		wts.strikesAnims = new[] { "strikes_0", "strikes_1", "strikes_2", "strikes_3" };
		wts.currencySpawn = Blank("CurrencySpawn", t).transform;
		AudioClip clip = AudioClip.Create("sfx", 1, 1, 44100, false);
		// Chained assignment makes all six fields hold the very same one-clip array, so a change
		// made through one field shows in all six.
		wts.happysm = wts.happymd = wts.happylg = wts.sadsm = wts.sadlg = wts.gasp = new[] { clip };
		wts.buttons = new WhatThatSongButton[4];
		for (int i = 0; i < wts.buttons.Length; i++) {
			wts.buttons[i] = Placeholder<WhatThatSongButton>("Answer" + i, t, b => {
				Transform bt = b.transform;
				// The TextMarquee sits on the text, but its Left and Right bounds are children of
				// the button, siblings of the text, so they do not move with it.
				b.text = Placeholder<TextMesh>("Text", bt, text => {
					text.gameObject.AddComponent<MeshRenderer>();
					TextMarquee marquee = text.gameObject.AddComponent<TextMarquee>();
					marquee.left = Blank("Left", bt).transform;
					marquee.right = Blank("Right", bt).transform;
				});
				b.correctBorder = Blank("CorrectBorder", bt);
				b.incorrectBorder = Blank("IncorrectBorder", bt);
				b.pressed = Blank("Pressed", bt);
			});
		}
		// Retry is given a reference back to the game. Its animator is added to the same object
		// and shows or hides it with retry_show and retry_hide.
		wts.retry = Placeholder<WhatThatSongRetry>("Retry", t, r => r.wts = wts);
		wts.retryAnimator = wts.retry.gameObject.AddComponent<Animator>();
		wts.retryShowAnim = "retry_show";
		wts.retryHideAnim = "retry_hide";
	}

	// Hot Diggity: the pet falls between two lanes; course pieces rise past it with hot dogs and birds on their rows.
	static void BuildHotDiggity(GameObject root) {
		Transform t = root.transform;
		Minigame minigame = AddMinigame(root, "hotdiggity", Minigame.ResultsMode.kManualSession);
		// MinigameOMG and DK_SceneManager both receive the Minigame that AddMinigame returned.
		root.AddComponent<MinigameOMG>().minigame = minigame;
		DK_GameEventManager events = root.AddComponent<DK_GameEventManager>();
		DK_SceneManager mgr = root.AddComponent<DK_SceneManager>();
		mgr.eventManager = events;
		mgr.minigame = minigame;
		mgr.scene = root.GetComponent<Scene>();
		mgr.textblock = Placeholder<MeshRenderer>("GameOverMark", t);
		mgr.player = Placeholder<DK_Player>("Player", t, p => {
			// The player starts in the left lane at (-1.8, -3). The right lane mirrors it at x =
			// 1.8.
			p.transform.position = p.positionLeft = new Vector3(-1.8f, -3f, 0f);
			p.positionRight = new Vector3(1.8f, -3f, 0f);
			p.animator = p.gameObject.AddComponent<Animator>();
			p.dashFXLeft = Placeholder<SpriteRenderer>("DashLeft", p.transform);
			p.dashFXRight = Placeholder<SpriteRenderer>("DashRight", p.transform);
			p.gameObject.AddComponent<BoxCollider2D>();
			p.gameObject.AddComponent<OMGPlayerCollisionDetector>();
		});
		// The Pools holder under the scene root parents both the pools and the prefabs they copy.
		Transform pools = Blank("Pools", t).transform;
		mgr.obstacleSpawner = Placeholder<DK_ObstacleSpawner>("Spawner", t, s => {
			// Course and SpawnPoint are made under the scene root, not under the spawner.
			s.obstacleParent = Blank("Course", t);
			s.spawnParent = Blank("SpawnPoint", t);
			s.spawnDelay = 2f;
			s.obstacleSpeed = 3f;
			s.playerSpeed = 0.2f;
			// Five pools are made: hot dogs, birds and three course pieces.
			s.hotDogPool = Pool(pools, HotDogPrefab(pools));
			s.birdPool = Pool(pools, BirdPrefab(pools));
			s.singlePool = Pool(pools, CoursePiecePrefab(pools, "Single", 0f));
			// DoubleRight adds a wall at x = 1.8 and DoubleLeft one at x = -1.8, the two lanes' x
			// values. Every piece also has a wall at 0, and Single has only that one.
			s.doubleRightPool = Pool(pools, CoursePiecePrefab(pools, "DoubleRight", 0f, 1.8f));
			s.doubleLeftPool = Pool(pools, CoursePiecePrefab(pools, "DoubleLeft", 0f, -1.8f));
		});
		mgr.scoreManager = Placeholder<DK_ScoreManager>("Score", t, s => {
			// The score manager's spawner field is given the player object.
			s.spawner = mgr.player.gameObject;
			s.bonusThreshold = 5;
			s.scoreText = Placeholder<TextMesh>("Text", s.transform);
			s.highScoreText = Placeholder<TextMesh>("HighScore", s.transform);
		});
		Placeholder<DK_Sounds>("Sounds", t, s => { s.audio = s.gameObject.AddComponent<AudioSource>(); s.gameOverMusicDelay = 1f; });
		Placeholder<DK_InstructionText>("Instruction", t, i => {
			i.textMesh = i.gameObject.AddComponent<TextMesh>();
			i.text = i.gameObject.AddComponent<TextTokenTextMesh>();
			i.move = "hotdiggity_move";
			i.bird = "hotdiggity_bird";
			i.wall = "hotdiggity_wall";
			i.hotdog = "hotdiggity_hotdog";
		});
	}

	static PrefabPool Pool(Transform parent, GameObject prefab) {
		// The pool is named after its prefab, for example "HotDogPool", and starts with 3 copies.
		return Placeholder<PrefabPool>(prefab.name + "Pool", parent, p => { p.prefab = prefab; p.startingPoolSize = 3; });
	}

	// A course piece: walls at the given x, and two target slots below them, which cross the miss line before the piece is recalled.
	static GameObject CoursePiecePrefab(Transform parent, string name, params float[] walls) {
		return Prefab<DK_ObstacleMover>(name, parent, piece => {
			Transform t = piece.transform;
			piece.gameObject.AddComponent<DK_ObstacleParent>();
			DK_TargetArranger arranger = piece.gameObject.AddComponent<DK_TargetArranger>();
			arranger.topTargets = new List<Transform>();
			arranger.bottomTargets = new List<Transform>();
			arranger.birdSpawnRatio = 30;
			arranger.birdSpawnChance = 50;
			arranger.hotdogSpawnChance = 50;
			// One Wall child is made per x value, and piece.collider is reassigned each time. On a
			// two-wall piece it therefore ends up holding the second wall, the one at ±1.8.
			foreach (float x in walls) {
				piece.collider = Placeholder<OMGPlayerCollisionReceiver>("Wall", t, w => {
					w.transform.localPosition = new Vector3(x, 0f, 0f);
					w.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(1f, 0.5f);
				});
			}
			// The two slots sit at local y = -1.5 and y = -3, the second being the player's
			// height. The arranger's target lists are left empty here.
			Blank("top", t).transform.localPosition = new Vector3(0f, -1.5f, 0f);
			Blank("bottom", t).transform.localPosition = new Vector3(0f, -3f, 0f);
		}).gameObject;
	}

	static GameObject HotDogPrefab(Transform parent) {
		return Prefab<DK_GoodTarget>("HotDog", parent, d => {
			d.animator = d.gameObject.AddComponent<Animator>();
			d.collider = d.gameObject.AddComponent<OMGPlayerCollisionReceiver>();
			d.boxCollider = d.gameObject.AddComponent<BoxCollider2D>();
			// Values and idle states line up by index: 1 with ketchup, 2 with mustard, 3 with
			// relish. The mustard and relish thresholds are 10 and 25.
			d.hotdogValues = new List<int> { 1, 2, 3 };
			d.hotdogIdles = new List<string> { "ketchup_idle", "mustard_idle", "relish_idle" };
			d.mustardThreshold = 10;
			d.relishThreshold = 25;
			// A hot dog counts as missed below y = -4, one unit beneath the player's y of -3.
			d.gameObject.AddComponent<DK_TargetCollisionHandler>().missThresholdY = -4f;
		}).gameObject;
	}

	// A bird: hitting its body crashes; passing beside it on a dash dodges it.
	static GameObject BirdPrefab(Transform parent) {
		return Prefab<DK_BadTarget>("Bird", parent, b => {
			b.animator = b.gameObject.AddComponent<Animator>();
			b.mainCollider = b.gameObject.AddComponent<OMGPlayerCollisionReceiver>();
			// The body box is 0.8 units square. The dodge box on the child is 4 by 0.5, reaching 2
			// units either side of the bird's centre.
			b.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
			b.dodgeCollider = Placeholder<OMGPlayerCollisionReceiver>("Dodge", b.transform, d => d.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(4f, 0.5f));
			DK_TargetCollisionHandler handler = b.gameObject.AddComponent<DK_TargetCollisionHandler>();
			// isBird is the only setting that differs from the hot dog's handler, which shares the
			// same miss threshold.
			handler.isBird = true;
			handler.missThresholdY = -4f;
		}).gameObject;
	}
}
