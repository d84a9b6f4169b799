using System;
using UnityEngine;

// The city and its shops: the city map (buildings from the "buildings" data with their build button, door, name
// label and "new" marker, the skies, a billboard, walking pets), the kitchen, the closet, the clothing, food and
// furniture stores and the coffee shop, each with the placeholders its script names; and the HUD's reward spawner.
public static partial class Program {
	static partial void AddCityScenes() {
		sceneBuilders["city"] = BuildCity;
		sceneBuilders["kitchen"] = BuildKitchen;
		sceneBuilders["food_store"] = BuildFoodStore;
		sceneBuilders["furniture_store"] = BuildFurnitureStore;
		sceneBuilders["clothing_store"] = root => ShopScene<ClothingStore>(root, "ClothingStoreUI", (s, scene, ui) => { s.myScene = scene; s.uiPrefab = ui; });
		sceneBuilders["closet"] = root => ShopScene<Closet>(root, "ClosetUI", (s, scene, ui) => { s.myScene = scene; s.uiPrefab = ui; });
		sceneBuilders["coffee_shop"] = root => {
			CityScene(root, false);
			CoffeeShop shop = root.AddComponent<CoffeeShop>();
			Button("PhotoboothButton", root.transform, shop, "GoToCoffeeShop");
			Button("InviteButton", root.transform, shop, "InviteFriends");
		};
	}

	// The reward spawner: pickups that fly to the HUD's counters and credit what they carry.
	static partial void SetUpCityHud(HUDMgr hud) {
		Transform t = hud.transform;
		Transform prefabs = Blank("RewardPrefabs", t, false).transform;
		hud.currencyTarget.transform.localPosition = new Vector3(1f, 1f, 0f);
		hud.xpTarget.transform.localPosition = new Vector3(-1f, 1f, 0f);
		hud.currencyParent.AddComponent<Animator>();
		hud.currencyParent.AddComponent<CurrencyBarUI>();
		// SkinMgr's materials: a blank one for each skin, by the names the city's SkinnedMaterials give.
		SkinMgr skins = Singleton<SkinMgr>();
		skins.textures = Array.ConvertAll(cityMaterials, name => new SkinMgr.SkinTextures { materials = new[] {
			new SkinMgr.SkinTextures.SkinTexture { matName = name, mat = BlankMaterial(name, skins.transform) } } });
		hud.bnSpawner = Placeholder<CurrencySpawner>("BNSpawner", t, s => {
			s.gameObject.AddComponent<UIPanel>();
			s.maxToSpawn = 10;
			s.spawnRate = 0.05f;
			s.defaultSpawnLocation = Blank("SpawnLocation", s.transform).transform;
			s.beatnickel = Prefab<CurrencyFlyUp>("Beatnickel", prefabs, p => p.speed = 10f).gameObject;
			s.beatbuck = Prefab<CurrencyFlyUp>("Beatbuck", prefabs, p => { p.speed = 10f; p.premium = true; }).gameObject;
			s.xp = Prefab<XPFlyUp>("XP", prefabs, p => p.speed = 10f).gameObject;
			s.fakeBeatNickel = Prefab<CurrencyFallDown>("FakeBeatnickel", prefabs, p => {
				p.gameObject.AddComponent<AudioSource>();
				p.gameObject.AddComponent<Rigidbody2D>();
				p.lifetime = 1f;
			}).gameObject;
		});
	}

	// The city's material in each skin (VisualSkins order).
	static readonly string[] cityMaterials = { "city", "city_winter" };

	// A material asset: the engine stand-in makes a blank one for a renderer, which holds it here.
	static Material BlankMaterial(string name, Transform parent) {
		Material mat = Placeholder<MeshRenderer>(name, parent).material;
		mat.name = name;
		return mat;
	}

	// A part of the city that the skin switches: its material, and whether it shows when shown is given (Default, Winter).
	internal static void Skinned(string name, Transform parent, bool[] shown) {
		Placeholder<SkinnedMaterial>(name, parent, m => {
			m.gameObject.AddComponent<MeshRenderer>();
			m.skins = cityMaterials;
			if (shown != null) {
				SkinnedObject o = m.gameObject.AddComponent<SkinnedObject>();
				o.skins = shown;
				o.targets = new GameObject[0];
			}
		});
	}

	// Every city-area scene: its camera is the main camera; where the pet is shown it stands at the scene's spot and
	// may talk.
	static Scene CityScene(GameObject root, bool withPet = true) {
		Scene scene = root.GetComponent<Scene>();
		scene.sceneCam.tag = "MainCamera";
		if (withPet) {
			scene.beatnikTrans = Blank("BeatnikSpot", root.transform).transform;
			scene.canBeatniksTalk = true;
		}
		return scene;
	}

	static void BuildCity(GameObject root) {
		Scene scene = CityScene(root);
		Transform t = root.transform;
		// The map pans and pinches over the strip of buildings.
		CameraNavigator nav = scene.sceneCam.gameObject.AddComponent<CameraNavigator>();
		nav.navRect = new Rect(-20f, -5f, 40f, 10f);
		nav.isFixedCam = false;
		City city = root.AddComponent<City>();
		// The skin's parts and music: the season's decorations, and the city's music in each skin.
		Skinned("DefaultDecor", t, new[] { true, false });
		Skinned("WinterDecor", t, new[] { false, true });
		Placeholder<SpriteRenderer>("Sign", t).gameObject.AddComponent<SkinnedSprite>().skins = Array.ConvertAll(cityMaterials, name => {
			Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), Vector2.zero);
			sprite.name = name;
			return sprite;
		});
		scene.audioSkins = new[] { "city_bgm", "city_winter_bgm" };

		Placeholder<CitySkies>("Skies", t, s => {
			s.sky = Blank("Sky", s.transform);
			s.burst = Blank("Burst", s.transform, false);
			s.aurora = Placeholder<Animator>("Aurora", s.transform);
			s.aurora.gameObject.SetActive(false);
			s.snow = Placeholder<ParticleSystem>("Snow", s.transform);
			s.snow.gameObject.SetActive(false);
		});
		Placeholder<CityBillboard>("Billboard", t, b => b.billboardArts = new[] { Blank("BillboardArt", b.transform, false) });
		// Pets walking the streets, each a copy of the pet prefab (SharedResources', made with the HUD).
		GameObject petPrefab = SharedResources.Instance ? SharedResources.Instance.beatnikPrefab : null;
		if (petPrefab)
			Placeholder<CityWalkingBeatnikMgr>("Walkers", t, m => m.walkingBeatniks = new[] { Walker("Walker1", m.transform, petPrefab), Walker("Walker2", m.transform, petPrefab) });

		Transform prefabs = Blank("Prefabs", t, false).transform;
		GameObject buildButtonPrefab = Prefab<CityBuildButton>("BuildButton", prefabs, b => {
			b.gameObject.AddComponent<BoxCollider>();
			b.buildButton = Blank("Button", b.transform, false);
		}).gameObject;
		GameObject namePrefab = Prefab<CityBuildingName>("BuildingName", prefabs, n => {
			n.animator = n.gameObject.AddComponent<Animator>();
			n.animationName = "building_name";
			// The label's clip plays from its start and ends in Destroy (its trigger may then show it again).
			UnityHost.SetDefaultState(n.animator, n.animationName);
			UnityHost.AddStateEvent(n.animator, n.animationName, 1f, "Destroy");
			n.text = n.gameObject.AddComponent<TextMesh>();
		}).gameObject;

		// Each building of the data, side by side: the lot it is built on (the work in progress and the build button's
		// spot), the building itself with its door and name, its "new" marker, and the camera spot a visit returns from.
		DataArray buildings = DataMgr.Instance.GetFileArray("buildings");
		var transitions = new City.CamTransition[buildings.GetNumNodes()];
		for (int i = 0; i < buildings.GetNumNodes(); i++) {
			DataArray data = buildings.GetArray(i);
			string name = data.GetString(0);
			var position = new Vector3(-15f + 10f * i, 0f, 0f);
			Transform lot = Blank(name + "_lot", t).transform;
			GameObject inProgress = Blank("InProgress", lot, false);
			Transform buttonSpot = Blank("BuildButtonSpot", lot).transform;
			Transform cameraSpot = Blank("CameraSpot", lot).transform;
			lot.localPosition = position;

			CityBuilding building = Placeholder<CityBuilding>(name, t, b => {
				b.GetComponent<Unlockable>().unlockName = data.GetTaggedString("unlock_name");
				b.buildingName = name;
				b.animator = b.gameObject.AddComponent<Animator>();
				b.buildAnim = name + "_build";
				UnityHost.SetExitTransition(b.animator, b.buildAnim, name + "_idle");
				b.gameObject.AddComponent<AudioSource>();
				b.inProgressBuilding = inProgress;
				b.inProgressAnimator = inProgress.AddComponent<Animator>();
				b.inProgressIdle = "in_progress_idle";
				b.inProgressDestroy = "in_progress_destroy";
				// The lot's work in progress goes at the end of its destroy clip.
				inProgress.AddComponent<ClipEnd>();
				UnityHost.AddStateEvent(b.inProgressAnimator, b.inProgressDestroy, 1f, "End");
				b.onDeckValue = name + "_on_deck";
				b.buildButtonPrefab = buildButtonPrefab;
				b.buildButtonTrans = buttonSpot.gameObject;
				b.gameObject.AddComponent<BoxCollider>();
				b.gameObject.AddComponent<TouchableEvents>();
				CityBuildingNameTrigger trigger = b.gameObject.AddComponent<CityBuildingNameTrigger>();
				trigger.namePrefab = namePrefab;
				trigger.nameToken = name + "_name";
				Placeholder<SceneSwitchButton>("Door", b.transform, d => {
					d.gameObject.AddComponent<BoxCollider>();
					d.targetScene = data.GetTaggedString("scene");
				});
				b.transform.localPosition = position;
			});
			Placeholder<CityNewBlinger>(name + "_new", t, n => {
				n.gameObject.AddComponent<BoxCollider>();
				n.type = BlingerTypeOf(name);
				n.building = building;
				n.blingerViz = Blank("Marker", n.transform, false);
				n.transform.localPosition = position;
			});
			transitions[i].fromScene = data.GetTaggedString("scene");
			transitions[i].camTrans = cameraSpot;
		}
		city.transitions = transitions;
	}

	// A walker: the path animator, the name and level labels with their star, and a pet of its own.
	static CityWalkingBeatnik Walker(string name, Transform parent, GameObject petPrefab) {
		return Placeholder<CityWalkingBeatnik>(name, parent, w => {
			w.walkAnims = new[] { "walk_left", "walk_right" };
			w.runAnims = new[] { "run_left" };
			w.gameObject.AddComponent<Animator>();
			w.nameMesh = Placeholder<TextMesh>("Name", w.transform, n => n.gameObject.AddComponent<MeshRenderer>());
			w.levelMesh = Placeholder<TextMesh>("Level", w.transform);
			w.levelStar = Blank("LevelStar", w.transform);
			w.levelStarDistance = 0.2f;
			var pet = (GameObject)UnityEngine.Object.Instantiate(petPrefab);
			pet.name = "Pet";
			pet.transform.parent = w.transform;
			w.beatnik = pet.GetComponent<Beatnik>();
		});
	}

	static CityNewBlinger.BlingerType BlingerTypeOf(string building) {
		switch (building) {
			case "food_store": return CityNewBlinger.BlingerType.kFood;
			case "furniture_store": return CityNewBlinger.BlingerType.kFurniture;
			case "clothing_store": return CityNewBlinger.BlingerType.kClothing;
			case "coffee_shop": return CityNewBlinger.BlingerType.kSocial;
			case "arcade": return CityNewBlinger.BlingerType.kArcade;
			case "lab": return CityNewBlinger.BlingerType.kLab;
			default: return CityNewBlinger.BlingerType.kUndefined;
		}
	}

	static void BuildKitchen(GameObject root) {
		Scene scene = CityScene(root);
		Transform t = root.transform;
		Transform prefabs = Blank("Prefabs", t, false).transform;
		// The food comes before the kitchen's script, so its Start reads its table scale before the kitchen hides it.
		// Garbage the pet refuses plays "foodTrash", whose end throws it away.
		KitchenFood food = Placeholder<KitchenFood>("Food", t, f => {
			UnityHost.AddStateEvent(f.gameObject.AddComponent<Animator>(), "foodTrash", 1f, "Discard");
			f.gameObject.AddComponent<BoxCollider>();
			f.gameObject.AddComponent<MeshRenderer>();
			// On the table, away from the pet's mouth (the feed zone) and the box that takes food back; held while dragged,
			// not taken for a pan of the camera.
			f.transform.position = new Vector3(4f, -3f, 0f);
			f.stickySelection = true;
		});
		Kitchen kitchen = root.AddComponent<Kitchen>();
		kitchen.myScene = scene;
		kitchen.uiPrefab = Prefab<FoodInventoryUI>("FoodInventoryUI", prefabs, ui => {
			Transform u = ui.transform;
			ui.grid = Placeholder<UIGrid>("Grid", u);
			ui.itemPrefab = ItemCellPrefab(u);
			ui.foodTabButton = Blank("FoodTab", u);
			ui.ingredientsTabButton = Blank("IngredientsTab", u);
		}).gameObject;
		kitchen.mixUIPrefab = Prefab<KitchenMixUI>("KitchenMixUI", prefabs, ui => {
			Transform u = ui.transform;
			ui.left = Placeholder<UITexture>("Left", u);
			ui.leftAnimator = ui.left.gameObject.AddComponent<Animator>();
			ui.leftAnimationName = "mix_slot_left";
			ui.right = Placeholder<UITexture>("Right", u);
			ui.rightAnimator = ui.right.gameObject.AddComponent<Animator>();
			ui.rightAnimationName = "mix_slot_right";
			ui.mixButton = Button("MixButton", u, ui, "Mix");
			ui.mixButton.SetActive(false);
			Button("RemoveLeft", u, ui, "RemoveLeftIngredient");
			Button("RemoveRight", u, ui, "RemoveRightIngredient");
		}).gameObject;
		kitchen.food = food;
		food.kitchen = kitchen;
		kitchen.tastyCrumbles = Placeholder<Animator>("TastyCrumbles", t);
		kitchen.untastyCrumbles = Placeholder<Animator>("UntastyCrumbles", t);
		kitchen.feedZone = Placeholder<BoxCollider>("FeedZone", t);
		kitchen.returnToInventoryZone = Placeholder<BoxCollider>("ReturnBox", t, b => {
			b.gameObject.AddComponent<Animator>();
			b.gameObject.AddComponent<SpriteRenderer>();
			b.transform.position = new Vector3(-5f, -3f, 0f);
		});
		kitchen.craftingPoof = Placeholder<ParticleSystem>("CraftingPoof", t);
		kitchen.badCraftingPoof = Placeholder<ParticleSystem>("BadCraftingPoof", t);
	}

	static void BuildFoodStore(GameObject root) {
		Scene scene = CityScene(root, false);
		Transform t = root.transform;
		Transform prefabs = Blank("Prefabs", t, false).transform;
		FoodStore store = root.AddComponent<FoodStore>();
		store.myScene = scene;
		store.uiPrefab = Prefab<FoodStoreInventoryUI>("FoodStoreUI", prefabs, ui => {
			Transform u = ui.transform;
			ui.grid = Placeholder<UIGrid>("Grid", u);
			ui.itemPrefab = ItemCellPrefab(u);
			ui.foodTabButton = Blank("FoodTab", u);
			ui.ingredientsTabButton = Blank("IngredientsTab", u);
			ui.recipesTabButton = Blank("RecipesTab", u);
			ui.buyButton = Blank("BuyButton", u);
			ui.descriptionLabel = Placeholder<UILabel>("Description", u);
		}).gameObject;
		store.conveyorBeltPreview = Blank("ConveyorBeltPreview", t);
		store.conveyorBeltPreview.AddComponent<MeshRenderer>();
		store.conveyorBeltPreviewAnimator = store.conveyorBeltPreview.AddComponent<Animator>();
		store.itemAddedAnim = Prefab<Animator>("ItemAdded", prefabs, a => {
			a.gameObject.AddComponent<ClipEnd>();
			UnityHost.SetDefaultState(a, "item_added");
			UnityHost.AddStateEvent(a, "item_added", 1f, "End");
		});
	}

	static void BuildFurnitureStore(GameObject root) {
		Scene scene = CityScene(root, false);
		Transform t = root.transform;
		Transform prefabs = Blank("Prefabs", t, false).transform;
		FurnitureStore store = root.AddComponent<FurnitureStore>();
		store.myScene = scene;
		store.furnitureTrans = Blank("FurnitureSpot", t).transform;
		store.furnitureFloorTrans = Blank("FurnitureFloorSpot", t).transform;
		store.purchaseAnimator = Placeholder<Animator>("Purchase", t);
		store.purchaseAnimName = "furniture_purchase";
		store.uiPrefab = Prefab<FurnitureStoreInventoryUI>("FurnitureStoreUI", prefabs, ui => {
			Transform u = ui.transform;
			ui.grid = Placeholder<UIGrid>("Grid", u);
			ui.itemPrefab = ItemCellPrefab(u);
			ui.tabGrid = Placeholder<UIGrid>("Tabs", u);
			ui.tabPrefab = ItemCellPrefab(u);
			ui.buyButton = Blank("BuyButton", u);
			ui.descriptionLabel = Placeholder<UILabel>("Description", u);
		}).gameObject;
	}

	// A shop whose screen is not in the game's scripts: its script and a blank screen for it to open.
	static void ShopScene<T>(GameObject root, string uiName, Action<T, Scene, GameObject> setup) where T : Component {
		Scene scene = CityScene(root);
		Transform prefabs = Blank("Prefabs", root.transform, false).transform;
		setup(root.AddComponent<T>(), scene, Blank(uiName, prefabs));
	}

	// The receiver of a clip's last event (an effect prefab's, the lot's work in progress): the object ends itself.
	class ClipEnd : MonoBehaviour {
		public void End() { Destroy(gameObject); }
	}

	// A list cell: a button with an icon and a label; the lists name each copy for its item.
	static GameObject ItemCellPrefab(Transform parent) {
		GameObject cell = Placeholder<UIButton>("Item", parent, b => {
			Placeholder<UITexture>("Icon", b.transform);
			Placeholder<UILabel>("Label", b.transform);
		}).gameObject;
		cell.SetActive(false);
		return cell;
	}
}
