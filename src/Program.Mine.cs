using System;
using UnityEngine;

// The mine entrance and the mine (its walk graph, rocks, timer and ore count), the Wheel of Stuff with its uScript
// graphs, and the city props' uScript graph on props added to the city scene.
public static partial class Program {
	static partial void AddMineScenes() {
		sceneBuilders["mine_entrance"] = BuildMineEntrance;
		sceneBuilders["mine"] = BuildMine;
		sceneBuilders["wheelofstuff"] = BuildWheelOfStuff;
		Action<GameObject> city;
		if (sceneBuilders.TryGetValue("city", out city))
			sceneBuilders["city"] = root => { city(root); AddCityProps(root); };
		else
			sceneBuilders["city"] = AddCityProps;
	}

	// The entrance opens the ore brought out of the mine; its buttons go down into the mine or pay for a second run.
	static void BuildMineEntrance(GameObject root) {
		Transform t = root.transform;
		MineEntrance entrance = root.AddComponent<MineEntrance>();
		entrance.rewardIcon = Placeholder<UITexture>("RewardIcon", t);
		entrance.ingredientAddedPrefab = BlankPrefab("IngredientAdded", t);
		Button("EnterButton", t, entrance, "EnterMine");
		Button("SecondRunButton", t, entrance, "BuySecondAttempt");
	}

	// The mine: two floors of walkways joined by stairs and a warp, two groups of two rocks beside them, and a
	// tutorial rock. The pet starts halfway along edge 7.
	static void BuildMine(GameObject root) {
		Transform t = root.transform;
		root.GetComponent<Scene>().beatnikTrans = Blank("BeatnikSpot", t).transform;
		root.AddComponent<AudioSource>();
		Mine mine = root.AddComponent<Mine>();
		mine.mineBeatnik = Placeholder<MineBeatnik>("MineBeatnik", t, b => b.gameObject.AddComponent<AudioSource>());
		mine.graph = Placeholder<MineGraph>("Graph", t, g => {
			g.nodePositions = new[] {
				new Vector3(0, 0, 0), new Vector3(10, 0, 0), new Vector3(20, 0, 0), new Vector3(30, 0, 0),
				new Vector3(0, 6, 0), new Vector3(10, 6, 0), new Vector3(20, 6, 0), new Vector3(30, 6, 0),
			};
			g.edges = new[] {
				Edge(0, 1), Edge(1, 2), Edge(2, 3), Edge(4, 5), Edge(6, 7),
				new MineEdge { from = 3, to = 7, isStairs = true }, new MineEdge { from = 0, to = 4, warp = true }, Edge(5, 6),
			};
		});
		Transform rocks = Blank("Rocks", t).transform;
		mine.rockGroups = new[] {
			new Mine.RockGroup { rocks = new[] { Rock("Rock1", rocks, 5, -1), Rock("Rock2", rocks, 25, -1) } },
			new Mine.RockGroup { rocks = new[] { Rock("Rock3", rocks, 2, 7), Rock("Rock4", rocks, 28, 7) } },
		};
		mine.tutorialRock = Rock("TutorialRock", rocks, 15, -1);
		mine.tutorialRock.SetActive(false);
		mine.timerPrefab = Prefab<MineTimer>("MineTimer", t, timer => {
			timer.mainBar = Placeholder<UIProgressBar>("MainBar", timer.transform);
			timer.mainLabel = Placeholder<UILabel>("Seconds", timer.transform);
			timer.auxBar = Placeholder<UIProgressBar>("MusicBar", timer.transform);
			timer.musicOnSign = Blank("MusicOn", timer.transform, false);
		}).gameObject;
		mine.mineOreCountPrefab = Prefab<MineOreCounter>("OreCount", t,
			counter => counter.countLabel = Placeholder<UILabel>("Count", counter.transform)).gameObject;
		mine.countDownPrefab = Prefab<UILabel>("CountDown", t, l => { }).gameObject;
	}

	static MineEdge Edge(int from, int to) {
		return new MineEdge { from = from, to = to };
	}

	static GameObject Rock(string name, Transform parent, float x, float y) {
		return Placeholder<MineDestructible>(name, parent, rock => {
			rock.gameObject.AddComponent<AudioSource>();
			rock.transform.position = new Vector3(x, y, 0);
		}).gameObject;
	}

	// The Wheel of Stuff: the scene's root is the minigame that the round manager finds by name; the "wheel" holds the
	// items, the target selection and the round manager (which reads the selection on its own object); the count of
	// targets left shows on a text mesh.
	static void BuildWheelOfStuff(GameObject root) {
		root.name = "MinigameWheelOfStuff";
		Transform t = root.transform;
		AddMinigame(root, "wheelofstuff", Minigame.ResultsMode.kManualSession);
		GameObject wheel = Blank("wheel", t);
		wheel.AddComponent<WoS_targetselection_Component>().targets_per_round = 3;
		for (int i = 0; i < 8; i++) {
			float angle = i * Mathf.PI / 4;
			Placeholder<WoS_target_Component>("Item" + i, wheel.transform, item => {
				item.gameObject.AddComponent<SpriteRenderer>();
				item.marker = Blank("Marker", item.transform, false);
				item.transform.localPosition = new Vector3((float)Math.Cos(angle) * 4, (float)Math.Sin(angle) * 4, 0);
			});
		}
		wheel.AddComponent<WoS_roundmanager_Component>();
		Placeholder<WoS_roundcounter_Component>("TargetsLeft", t, counter => {
			counter.gameObject.AddComponent<TextMesh>();
			counter.gameObject.AddComponent<TextTokenTextMesh>();
			counter.ExposedVariables.targetsleft_tokens = new[] { "wos_targets_left_0", "wos_targets_left_1", "wos_targets_left_2", "wos_targets_left_3" };
		});
	}

	// City props that pay coins when poked: the city_pokablescenery graph looks up the "City" object (the city scene's
	// root) for its Minigame, and the prop's BeatNickelSpawner child for where the coins come from.
	static void AddCityProps(GameObject root) {
		if (root.GetComponent<Minigame>() == null)
			root.AddComponent<Minigame>();
		Transform props = Blank("Props", root.transform).transform;
		CityProp("Hydrant", props, new Vector3(-8, -2, 0));
		CityProp("Mailbox", props, new Vector3(6, -2, 0));
	}

	static void CityProp(string name, Transform parent, Vector3 position) {
		Placeholder<TouchableEvents>(name, parent, prop => {
			Transform p = prop.transform;
			p.position = position;
			prop.gameObject.AddComponent<AudioSource>();
			CityReward reward = prop.gameObject.AddComponent<CityReward>();
			reward.cooldownTime = 1;
			reward.defaultBeatnickelAmount = 3;
			prop.gameObject.AddComponent<CityPokableScenery>().poofPrefab = BlankPrefab("Poof", p);
			prop.gameObject.AddComponent<city_pokablescenery_Component>();
			Blank("BeatNickelSpawner", p);
			Placeholder<Animator>("Sprite", p);
			// The prop's snow cap, cleared by a poke in the Winter skin.
			Skinned("Snow", p, null);
		});
	}

	static GameObject BlankPrefab(string name, Transform parent) {
		return UnityHost.AsPrefab(Blank(name, parent));
	}
}
