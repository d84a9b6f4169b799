/*
 * Builds the progress features' objects in code: the HUD's tutorial arrows, XP meter, task list
 * and level-up popup, plus builders for four scenes. SetUpProgressHud takes a HUDMgr and fills its
 * components' fields with child placeholders, buttons and prefab templates. AddProgressScenes
 * registers a builder per scene name in sceneBuilders, and each builder populates the root object
 * it is handed. Templates are made once under a holder created inactive. Any template reused for
 * several reward kinds is the same object in each slot.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Progress: XP and levels, evolution, tasks. The HUD's XP meter, task list, tutorial arrow prefabs and level-up
// popup, and the level_map, lab, evolution_room and evolution_spotlight scenes with the placeholders their
// inspector fields name. Prefabs are active objects kept under an inactive holder, as Unity holds a prefab.
public static partial class Program {
	static partial void SetUpProgressHud(HUDMgr hud) {
		Transform t = hud.transform;
		Transform prefabs = Blank("ProgressPrefabs", t, false).transform;

		// The scene holds TaskMgr's tutorial arrow prefabs.
		TaskMgr taskMgr = Singleton<TaskMgr>();
		// All four arrows share one builder, ArrowPrefab. They differ only in name and in the
		// TaskMgr field that holds them.
		taskMgr.tutorialTapPrefab = ArrowPrefab("TutorialTap", prefabs);
		taskMgr.tutorialPokePrefab = ArrowPrefab("TutorialPoke", prefabs);
		taskMgr.tutorialPetPrefab = ArrowPrefab("TutorialPet", prefabs);
		taskMgr.tutorialSwipePrefab = ArrowPrefab("TutorialSwipe", prefabs);

		// The XP meter: its bar, level, buff multiplier and time; a tap opens the level map.
		GameObject meter = hud.xpMeter.gameObject;
		// Its controller goes back to idle once the level-up or the intro has played.
		Animator meterAnim = meter.AddComponent<Animator>();
		UnityHost.SetExitTransition(meterAnim, "xp_meter_levelup", "xp_meter_idle");
		UnityHost.SetExitTransition(meterAnim, "xp_meter_intro", "xp_meter_idle");
		meter.AddComponent<AudioSource>();
		XPMeterUI ui = meter.AddComponent<XPMeterUI>();
		Transform m = meter.transform;
		ui.unlockable = hud.xpMeter;
		// The fill sprite is parented under the slider's own transform, not the meter's. The bar
		// and its fill therefore move and hide together.
		ui.uiSlider = Placeholder<UISlider>("Bar", m);
		ui.barFill = Placeholder<UISprite>("Fill", ui.uiSlider.transform);
		ui.levelLabel = Placeholder<UILabel>("Level", m);
		ui.fillFX = Placeholder<AudioSource>("FillFX", m).gameObject;
		ui.fillWave = Placeholder<Animator>("FillWave", m);
		// FillBubbles and BuffEffect are created inactive, while the meter's other parts are left
		// in the default state.
		ui.fillBubbles = Blank("FillBubbles", m, false);
		ui.buffEffect = Blank("BuffEffect", m, false);
		// The buff multiplier label and the BuffTime group are both nested under this object.
		// Deactivating the multiplier object therefore also hides the time and its label.
		ui.buffTimeMultiply = Placeholder<Animator>("BuffMultiplier", m).gameObject;
		ui.buffMultiplierLabel = Placeholder<UILabel>("Label", ui.buffTimeMultiply.transform);
		ui.buffTime = Blank("BuffTime", ui.buffTimeMultiply.transform);
		ui.buffTimeLabel = Placeholder<UILabel>("Label", ui.buffTime.transform);
		Button("LevelMapButton", m, ui, "GoToLevelMap");

		// The task list: a row a listed task, each with its objectives; opened from the HUD's task button.
		hud.taskList.AddComponent<Focusable>().layer = 10;
		TaskListUI list = hud.taskList.AddComponent<TaskListUI>();
		list.table = Placeholder<TaskTable>("Table", hud.taskList.transform);
		Button("CloseButton", hud.taskList.transform, list, "CloseClicked").AddComponent<CloseButton>();
		// The opener is parented to the HUD root rather than to the list. It calls the HUD's own
		// OpenTaskList, not a TaskListUI method.
		Button("TaskListButton", t, hud, "OpenTaskList");

		// The level-up popup (SharedResources.levelUpPopup) and its reward widgets, indexed by LevelRewardType.
		LevelUpUI popup = Prefab<LevelUpUI>("LevelUpPopup", prefabs, p => {
			Transform u = p.transform;
			p.gameObject.AddComponent<Focusable>().layer = 20;
			p.levelLabel = Placeholder<UILabel>("Level", u);
			// TopLeft at (-1, 1) and BottomRight at (1, -1) are local positions. They mark the
			// opposite corners of a square two units wide, centred on the popup's origin.
			p.topLeft = Blank("TopLeft", u).transform;
			p.topLeft.localPosition = new Vector3(-1f, 1f, 0f);
			p.bottomRight = Blank("BottomRight", u).transform;
			p.bottomRight.localPosition = new Vector3(1f, -1f, 0f);
			p.elementRoot = Blank("Rewards", u).transform;
			// This array holds six scale values: 1 for the first four entries, then 0.8 and 0.7.
			p.scalePerCount = new[] { 1f, 1f, 1f, 1f, 0.8f, 0.7f };
			Button("CloseButton", u, p, "Close").AddComponent<CloseButton>();
		});
		// The special reward widget is built once and placed in three slots of levelRewardPrefabs
		// below. Its Evolution, Building and Minigame children share one template.
		GameObject special = Prefab<LevelUpUISpecialReward>("SpecialReward", prefabs, r => {
			r.evolutionObject = Blank("Evolution", r.transform);
			r.evolutionIcon = Placeholder<UITexture>("Icon", r.evolutionObject.transform);
			r.buildingObject = Blank("Building", r.transform);
			r.buildingIcon = Placeholder<UITexture>("Icon", r.buildingObject.transform);
			r.minigameObject = Blank("Minigame", r.transform);
		}).gameObject;
		GameObject currency = Prefab<LevelUpUICurrencyReward>("CurrencyReward", prefabs, r => {
			r.currencyIcon = Blank("Beatnickels", r.transform);
			r.premiumCurrencyIcon = Blank("Beatbux", r.transform);
			r.countLabel = Placeholder<UILabel>("Count", r.transform);
		}).gameObject;
		GameObject item = Prefab<LevelUpUIItemReward>("ItemReward", prefabs, r => r.texIcon = Placeholder<UITexture>("Icon", r.transform)).gameObject;
		GameObject buff = Prefab<LevelUpUIMusicBuffReward>("MusicBuffReward", prefabs, r => r.buffLabel = Placeholder<UILabel>("Label", r.transform)).gameObject;
		// This array has 14 slots: indices 0–2 are special, 3–4 currency, 5–12 item (eight slots)
		// and 13 music buff. The count matches the 14 reward icons the level map creates.
		popup.levelRewardPrefabs = new[] { special, special, special, currency, currency, item, item, item, item, item, item, item, item, buff };
		// SharedResources may have been made by another area already.
		SharedResources shared = hud.GetComponentsInChildren<SharedResources>(true).FirstOrDefault()
			?? Placeholder<SharedResources>("SharedResources", t);
		shared.levelUpPopup = popup.gameObject;
	}

	// A tutorial arrow: the arrow art (its bounce sound) is a child, shown once the target is.
	static GameObject ArrowPrefab(string name, Transform parent) {
		// Each arrow's art is a separate child object carrying its own Animator, AudioSource and
		// ArrowSFXControl. The TutorialArrow component stays on the parent.
		return Prefab<TutorialArrow>(name, parent, a => {
			GameObject art = Blank("Arrow", a.transform);
			art.AddComponent<Animator>();
			art.AddComponent<AudioSource>();
			art.AddComponent<ArrowSFXControl>();
		}).gameObject;
	}

	static partial void AddProgressScenes() {
		// Registering by indexer overwrites any builder already stored under the same scene name.
		sceneBuilders["level_map"] = BuildLevelMap;
		sceneBuilders["lab"] = root => {
			Transform prefabs = Blank("Prefabs", root.transform, false).transform;
			// The requirements panel is a template kept under the lab's inactive Prefabs holder,
			// and Lab receives only the reference to it.
			root.AddComponent<Lab>().requirementsPrefab = Prefab<EvolutionRequirements>("EvolutionRequirements", prefabs, r => {
				Transform u = r.transform;
				r.levelCheck = Blank("LevelCheck", u);
				r.levelUncheck = Blank("LevelUncheck", u);
				r.costCheck = Blank("CostCheck", u);
				r.costUncheck = Blank("CostUncheck", u);
				r.levelLabel = Placeholder<UILabel>("Level", u);
				r.costLabel = Placeholder<UILabel>("Cost", u);
				r.evolveLabel = Placeholder<UILabel>("Evolve", u);
				// Only FullyEvolved starts inactive. It is the one part meant to show when the
				// fully evolved state applies.
				r.fullyEvolved = Blank("FullyEvolved", u, false);
				GameObject button = Button("EvolveButton", u, r, "GoToEvolutionMachine");
				// A fully evolved pet's lab shows none of the next evolution's parts.
				r.fullyEvolvedHide = new[] { r.levelCheck, r.levelUncheck, r.costCheck, r.costUncheck, r.levelLabel.gameObject,
					r.costLabel.gameObject, r.evolveLabel.gameObject, button };
				r.button = button.AddComponent<DisableButton>();
				r.button.buttonBackground = Placeholder<UI2DSprite>("Background", button.transform);
				r.button.additionalSprites = new UI2DSprite[0];
				r.button.additionalColliders = new Collider[0];
				// The lock icon is a child of the evolve button. Because the button is in
				// fullyEvolvedHide, hiding it also hides the lock.
				r.lockIcon = Placeholder<UI2DSprite>("Lock", button.transform);
			});
		};
		sceneBuilders["evolution_room"] = BuildEvolutionRoom;
		sceneBuilders["evolution_spotlight"] = root => {
			// The pet stands in the spotlight and says its line about the new part.
			Scene scene = root.GetComponent<Scene>();
			// BeatnikSpot is created at the root's origin with no offset set.
			scene.beatnikTrans = Blank("BeatnikSpot", root.transform).transform;
			scene.canBeatniksTalk = true;
			EvolutionSpotlight spotlight = root.AddComponent<EvolutionSpotlight>();
			// The part's clip shows the new part half way and leaves at its end (events to the spotlight's script).
			spotlight.animator = root.AddComponent<Animator>();
			foreach (string clip in new[] { "arm_evolution", "leg_evolution", "back_evolution", "headpart_evolution" }) {
				// Event times are normalised per clip: 0.5 fires at the midpoint and 1 at the end.
				// All four clips get the same two events.
				UnityHost.AddStateEvent(spotlight.animator, clip, 0.5f, "ShowNewLimb");
				UnityHost.AddStateEvent(spotlight.animator, clip, 1f, "LeaveScene");
			}
			spotlight.minigameHooks = Placeholder<Minigame>("MinigameHooks", root.transform);
		};
	}

	/// <summary>
	/// Builds the level map scene: a LevelMap with spacing values, bare templates for stats and
	/// paths, and a level icon template.
	/// </summary>
	static void BuildLevelMap(GameObject root) {
		Transform t = root.transform;
		Transform prefabs = Blank("Prefabs", t, false).transform;
		LevelMap map = root.AddComponent<LevelMap>();
		map.iconRoot = Blank("IconRoot", t).transform;
		map.levelHorizontalSeparation = 4f;
		map.levelVerticalSeparation = 2f;
		map.levelToRewardVerticalSeparation = 1.5f;
		map.rewardVerticalSeparation = 1f;
		map.rewardHorizontalSeparation = 1f;
		map.specialRewardHorizontalSeparation = 1.5f;
		map.snapshotVerticalSeparation = 3f;
		// An empty setup callback leaves these templates as bare named objects with only a
		// Transform.
		map.statsPrefab = Prefab<Transform>("Stats", prefabs, s => { }).gameObject;
		map.upPath = Prefab<Transform>("UpPath", prefabs, s => { }).gameObject;
		map.downPath = Prefab<Transform>("DownPath", prefabs, s => { }).gameObject;
		map.levelMapLevelPrefab = Prefab<LevelMapLevelIcon>("Level", prefabs, icon => {
			icon.gameObject.AddComponent<Animator>();
			icon.levelLabel = Placeholder<TextMesh>("Label", icon.transform);
			icon.activeIcon = Blank("Active", icon.transform);
			icon.inactiveIcon = Blank("Inactive", icon.transform);
		}).gameObject;
		// There is one reward template per LevelRewardType value from 0 to 13. Casting i to the
		// enum names each template after that value; for example, i = 3 gives "Reward" followed by
		// the name of value 3, or "Reward3" if the enum defines no member with that value.
		map.levelMapRewardPrefabs = new GameObject[14];
		for (int i = 0; i < map.levelMapRewardPrefabs.Length; i++) {
			map.levelMapRewardPrefabs[i] = Prefab<LevelMapRewardIcon>("Reward" + (LevelRewardType)i, prefabs,
				r => r.targetRenderer = r.gameObject.AddComponent<MeshRenderer>()).gameObject;
		}
		// The snapshot template's only content is a child holding a LevelMapBeatnikSnapshot.
		map.snapshotPrefab = Prefab<Transform>("Snapshot", prefabs, s => Placeholder<LevelMapBeatnikSnapshot>("Beatnik", s)).gameObject;
		// An empty array gives the map no snapshot entries.
		map.snapshotData = new LevelMap.SnapshotData[0];
	}

	// The evolution machine: five lanes, each with its launch button and its part tile, the preview, the
	// countdown, the evolve button and the confirm and retry buttons.
	static void BuildEvolutionRoom(GameObject root) {
		Transform t = root.transform;
		Transform prefabs = Blank("Prefabs", t, false).transform;
		EvolutionMachine machine = root.AddComponent<EvolutionMachine>();
		machine.sparkSpeed = 20f;
		machine.openTime = 5f;
		machine.sparkClips = new AudioClip[0];
		machine.sparkSfx = Placeholder<AudioSource>("SparkSfx", t);
		machine.screenSfx = Placeholder<AudioSource>("ScreenSfx", t);
		machine.junctionPrefab = Prefab<EvolutionMachineJunction>("Junction", prefabs, j => { }).gameObject;
		machine.spark = Prefab<Transform>("Spark", prefabs, s => Placeholder<TrailRenderer>("Trail", s)).gameObject;
		// Five rows are built. Row i's Left and Right are set in world space at x = -5 and x = 5
		// with y = i, so rows 0 to 4 stack one unit apart.
		machine.rows = new EvolutionMachineRow[5];
		for (int i = 0; i < machine.rows.Length; i++) {
			EvolutionMachineRow row = Placeholder<EvolutionMachineRow>("Row" + i, t, r => {
				Transform u = r.transform;
				r.left = Blank("Left", u).transform;
				r.left.position = new Vector3(-5f, i, 0f);
				r.right = Blank("Right", u).transform;
				r.right.position = new Vector3(5f, i, 0f);
				r.button = Placeholder<EvolutionMachineRowButton>("Button", u, b => {
					b.gameObject.AddComponent<BoxCollider>();
					DisableButtonInWorld look = b.gameObject.AddComponent<DisableButtonInWorld>();
					look.buttonBackground = b.gameObject.AddComponent<SpriteRenderer>();
					look.buttonText = Placeholder<TextMesh>("Text", b.transform);
					b.clickedEffect = Blank("Clicked", b.transform, false);
					b.evolutionBeep = b.gameObject.AddComponent<AudioSource>();
				});
				r.tile = Placeholder<EvolutionMachineTile>("Tile", u, tile => {
					tile.gameObject.AddComponent<BoxCollider>();
					// Tile numbers run from 1 to 5, one more than the row index.
					tile.tileNumber = i + 1;
					tile.partName = string.Empty;
					tile.partRenderer = Placeholder<MeshRenderer>("Part", tile.transform).gameObject;
					tile.selected = Blank("Selected", tile.transform, false);
					tile.starBurst = Blank("Starburst", tile.transform, false);
					tile.evolutionBeep = tile.gameObject.AddComponent<AudioSource>();
					// The preview anchor is the tile's own transform rather than a separate child.
					tile.previewTrans = tile.transform;
				});
			});
			machine.rows[i] = row;
		}
		machine.evolveButton = Placeholder<EvolutionMachineEvolveButton>("EvolveButton", t, b => {
			b.gameObject.AddComponent<BoxCollider>();
			// The evolve button holds a direct reference back to the machine that owns it.
			b.machine = machine;
		});
		machine.timer = Placeholder<TextMesh>("Timer", t).gameObject;
		machine.timerBackground = Blank("TimerBackground", t);
		machine.bbSpawnPoint = Blank("BeatbuxSpawn", t).transform;
		machine.previewAnimator = Placeholder<Animator>("Preview", t);
		machine.previewBeatnikLocation = Blank("PreviewBeatnik", t).transform;
		machine.finishButton = Button("FinishButton", t, machine, "FinishEvolution");
		// The finish and retry buttons are created hidden.
		machine.finishButton.SetActive(false);
		machine.retryButton = Button("RetryButton", t, machine, "TryAgain");
		machine.retryButton.SetActive(false);
		// The retry cost label sits under the retry button, so it stays hidden until that button
		// is shown.
		machine.retryCostLabel = Placeholder<TextMesh>("Cost", machine.retryButton.transform);
	}
}
