/*
 * Plays the game as a player would, driving UnityHost frame by frame against a test game server.
 * StartInCity goes through the title screen into the city. Each test then taps objects by path,
 * steps frames and asserts on inventory, profile values, scenes and objects. Go waits for a scene
 * change, Tap steps one frame after each tap, and Award grants a reward at once. RestartInCity
 * boots again with the same server, which shows what a save carries over.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The city, its shops, the kitchen and the economy.
public class CityTests : GameTest {
	static InventoryMgr Inventory { get { return InventoryMgr.Instance; } }

	/// <summary>
	/// Clears MUSIC_DIR, which J37 sets, so a later test does not boot with that music folder.
	/// </summary>
	public override void Dispose() {
		base.Dispose();
		Environment.SetEnvironmentVariable("MUSIC_DIR", null);
	}

	// From the start as a player: the title's Play button, the downloads, then the city.
	void StartInCity() {
		// The server is started only when none runs yet, so RestartInCity keeps the same one and
		// what it holds, such as saves and friends.
		if (server == null) StartServer();
		Start();
		UnityHost.Step(70);
		Tap("Title/UIRoot/PlayButton");
		// Waits at most 900 frames for the scene to leave "title"; if it never does, Go's assert
		// fails.
		for (int i = 0; i < 900 && SceneMgr.Instance.GetCurrentSceneType() == "title"; i++) UnityHost.Step(1);
		Go("city");
	}

	// A pet made and kept as the creator does it.
	static Beatnik AdoptPet() {
		Beatnik pet = BeatnikMgr.Instance.CreateNewBeatnik();
		BeatnikMgr.Instance.AddBeatnikToSaveData(pet);
		BeatnikMgr.Instance.SetCurrentBeatnik(pet);
		PetcareMgr.Instance.InitializeActiveBeatnikPetcareMeters();
		return pet;
	}

	void RestartInCity() {
		// Quits and resets the host but not the server, then boots again from the title, so only
		// what was saved survives.
		Program.Quit();
		UnityHost.Reset();
		StartInCity();
	}

	static void Go(string scene) {
		SceneMgr.Instance.GoToScene(scene);
		// Waits up to 10 frames for the switch, then 2 more so the new scene has run before the
		// caller checks it.
		for (int i = 0; i < 10 && !Arrived(scene); i++) UnityHost.Step(1);
		UnityHost.Step(2);
		Assert.True(Arrived(scene));
	}

	static bool Arrived(string scene) {
		Scene current = SceneMgr.Instance.GetCurrentScene();
		// The scene is tested as a bool, so having no current scene counts as not arrived.
		return current && current.sceneType == scene;
	}

	static GameObject Find(string path) { return UnityHost.FindPath(path); }
	/// <summary>
	/// Each tap is followed by one frame, so its effect is in place by the next line.
	/// </summary>
	static void Tap(string path) { UnityHost.Tap(Find(path)); UnityHost.Step(1); }
	/// <summary>
	/// Grants a reward written as a data expression, such as "(unlock_food apple)", at once and
	/// without stepping a frame.
	/// </summary>
	static void Award(string reward) { TaskReward.RewardFromDta(new DataArray(reward)).Award(); }

	[Fact]
	public void J33_ArrivingZoomsOutFromTheShopLeftAndANewMarkerLeadsToItsBuildingsScene() {
		StartInCity();
		Go("food_store");
		SceneMgr.Instance.GoToScene("city");
		UnityHost.Step(2);
		Camera cam = SceneMgr.Instance.GetCurrentScene().sceneCam;
		Assert.InRange(cam.transform.position.x, -15.5f, -14.5f);
		Assert.InRange(cam.orthographicSize, 2f, 2.2f);
		UnityHost.Step(40);
		Assert.Equal(5f, cam.orthographicSize, 2);
		// After 40 frames the view is zoomed out to size 5 with its left edge at x = -20. An
		// orthographic view's half-width is size × aspect, so at 16:9 the centre sits at -20 +
		// 8.89 = -11.11.
		Assert.Equal(-20f + 5f * cam.aspect, cam.transform.position.x, 2);

		Assert.Null(Find("City/food_store_new/Marker"));
		Award("(unlock_food apple)");
		Assert.NotNull(Find("City/food_store_new/Marker"));
		Tap("City/food_store_new");
		UnityHost.Step(3);
		Assert.Equal("food_store", SceneMgr.Instance.GetCurrentSceneType());
		Assert.False(CityNewBlinger.IsBlingerOn(CityNewBlinger.BlingerType.kFood));
	}

	[Fact]
	public void J34_AnUnlockedBuildingIsBuiltOnceAndStaysBuilt() {
		StartInCity();
		Assert.NotNull(Find("City/food_store/Door"));
		Assert.Null(Find("City/furniture_store"));

		Award("(unlock_building furniture_store)");
		Assert.NotNull(Find("City/furniture_store_lot/InProgress"));
		Tap("City/furniture_store_lot/BuildButtonSpot/BuildButton(Clone)");
		// The built flag is saved as soon as the button is tapped, and the button goes.
		Assert.True(Profile.GetValue("furniture_store_built", false));
		Assert.Null(Find("City/furniture_store_lot/BuildButtonSpot/BuildButton(Clone)"));
		// 35 frames later the building's name label is up and the construction is gone. After 30
		// more frames the label has gone too, until a tap on the building shows it again.
		UnityHost.Step(35);
		Assert.Equal("Furniture Store", Find("City/BuildingName(Clone)").GetComponent<TextMesh>().text);
		Assert.Null(Find("City/furniture_store_lot/InProgress"));
		UnityHost.Step(30);
		Assert.Null(Find("City/BuildingName(Clone)"));
		Tap("City/furniture_store");
		Assert.NotNull(Find("City/BuildingName(Clone)"));

		RestartInCity();
		Assert.Null(Find("City/furniture_store_lot/BuildButtonSpot/BuildButton(Clone)"));
		Tap("City/furniture_store/Door");
		UnityHost.Step(3);
		Assert.Equal("furniture_store", SceneMgr.Instance.GetCurrentSceneType());
	}

	[Fact]
	public void J38_CurrencyIsEarnedWithItsMultiplierAndSpentAndAFreshSaveGetsTheStartingInventory() {
		StartInCity();
		Assert.True(Inventory.HasAccessory("hat", "beret"));
		Assert.True(Inventory.HasFurniture("seating", "beanbag"));
		Assert.Equal(2, Inventory.GetNumFood("apple"));

		Inventory.AddCurrency(10);
		Profile.SetValue("bn_perma_buff", true);
		// With bn_perma_buff set the 10 counts double, and the last 10 is added with the
		// multiplier off: 10 + 20 + 10 = 40.
		Inventory.AddCurrency(10);
		Inventory.AddCurrency(10, false);
		Assert.Equal(40, Inventory.GetCurrency());
		Inventory.SpendCurrency(25);
		// Spending 25 leaves 15. Asking for 100 more takes the balance to 0, yet currency_spent
		// records the full 125 asked for.
		Inventory.SpendCurrency(100);
		Assert.Equal(0, Inventory.GetCurrency());
		Assert.Equal(30, Profile.GetValue("currency_earned", 0));
		Assert.Equal(125, Profile.GetValue("currency_spent", 0));
		Inventory.ModifyNumFood("apple", -2);
		Inventory.ModifyNumIngredients("egg", 3);

		// The restart shows that the changed counts were saved and that the starting apples are
		// not given again.
		RestartInCity();
		Assert.Equal(0, Inventory.GetNumFood("apple"));
		Assert.Equal(3, Inventory.GetNumIngredients("egg"));
		Assert.True(Inventory.HasAccessory("hat", "beret"));
	}

	[Fact]
	public void J39_PickupsCreditWhenTheyLandAndTheRestOnASceneSwitch() {
		StartInCity();
		HUDMgr.Instance.GiveBeatnickels(23);
		HUDMgr.Instance.GiveBeatbucks(2);
		// Pickups fly before they credit, so after 8 frames only some of the 23 have landed.
		UnityHost.Step(8);
		Assert.InRange(Inventory.GetCurrency(), 1, 22);
		UnityHost.Step(40);
		Assert.Equal(23, Inventory.GetCurrency());
		Assert.Equal(2, Inventory.GetPremiumCurrency());
		Assert.Empty(HUDMgr.Instance.bnSpawner.GetComponentsInChildren<FlyUp>());

		AdoptPet();
		HUDMgr.Instance.GiveXP(12, Vector3.zero, true, false);
		UnityHost.Step(40);
		Assert.Equal(12, XPMgr.Instance.GetCurrentBeatnikXPThisLevel());

		HUDMgr.Instance.GiveBeatnickels(50);
		UnityHost.Step(2);
		// The scene switches two frames after the 50 are given. The total of 73 = 23 + 50 shows
		// that the pickups still flying were credited on the switch.
		SceneMgr.Instance.GoToScene("food_store");
		UnityHost.Step(3);
		Assert.Equal(73, Inventory.GetCurrency());
	}

	[Fact]
	public void J42_APieceBoughtInTheFurnitureStoreIsOwnedAndLeavesTheList() {
		StartInCity();
		Go("furniture_store");
		const string ui = "HUDMgr/UIRoot/FurnitureStoreUI/";
		Assert.NotNull(Find(ui + "Grid/sofa"));
		Assert.Null(Find(ui + "Grid/beanbag"));
		Assert.Null(Find(ui + "Grid/armchair"));

		Inventory.AddCurrency(30, false);
		Tap(ui + "Grid/sofa");
		// 30 is refused, and 10 more makes 40, which buys the sofa and leaves 0, so the sofa costs
		// 40.
		Tap(ui + "BuyButton");
		Assert.False(Inventory.HasFurniture("seating", "sofa"));
		Inventory.AddCurrency(10, false);
		Tap(ui + "BuyButton");
		Assert.True(Inventory.HasFurniture("seating", "sofa"));
		Assert.Equal(0, Inventory.GetCurrency());
		Assert.Null(Find(ui + "Grid/sofa"));
		Assert.True(Find("FurnitureStore/Purchase").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("furniture_purchase"));
	}

	[Fact]
	public void J43_FoodAndIngredientsAreBoughtForCurrencyAndRefusedWithoutIt() {
		StartInCity();
		Go("food_store");
		const string ui = "HUDMgr/UIRoot/FoodStoreUI/";
		// The grid label shows the price, 20 for a pancake, and garbage is not listed.
		Assert.Equal("20", Find(ui + "Grid/pancake/Label").GetComponent<UILabel>().text);
		Assert.Null(Find(ui + "Grid/garbage"));

		Tap(ui + "Grid/apple");
		Assert.NotNull(Find("FoodStore/ConveyorBeltPreview"));
		// With no currency the purchase is refused: the apple count stays at the starting 2 and a
		// dialog opens.
		Tap(ui + "BuyButton");
		Assert.Equal(2, Inventory.GetNumFood("apple"));
		Assert.NotNull(Find("HUDMgr/DialogRoot/PositiveChoiceDialog"));
		Inventory.AddCurrency(10, false);
		Tap(ui + "BuyButton");
		Assert.Equal(3, Inventory.GetNumFood("apple"));
		// With 10 the apple is bought and 5 remains, so an apple costs 5.
		Assert.Equal(5, Inventory.GetCurrency());

		Tap(ui + "IngredientsTab");
		Tap(ui + "Grid/egg");
		Tap(ui + "BuyButton");
		Tap(ui + "Grid/saffron");
		// The 5 left buys one egg, and saffron is then refused with 0.
		Tap(ui + "BuyButton");
		Assert.Equal(1, Inventory.GetNumIngredients("egg"));
		Assert.Equal(0, Inventory.GetNumIngredients("saffron"));
		Assert.Equal(0, Inventory.GetCurrency());
	}

	[Fact]
	public void J47_AFoodBuffMultipliesEarningsWhileItsTimerRuns() {
		StartInCity();
		CookingFood.GetFood("pancake").RedeemBuffedRewards();
		Inventory.AddCurrency(10);
		// The pancake buff doubles the 10 to 20. 100 frames later its timer has run out, so the
		// next 10 adds 10, making 30.
		Assert.Equal(20, Inventory.GetCurrency());
		UnityHost.Step(100);
		Inventory.AddCurrency(10);
		Assert.Equal(30, Inventory.GetCurrency());
	}

	[Fact]
	public void J41_TheClothingStoreAndClosetOpenTheirScreensAndNewClothesAreRemarkedOnLeaving() {
		// The local clock at 2 a.m., when a new pet starts with its late-night line: a bubble to tap away first.
		// Etc/GMT+N is N hours behind UTC, so N is the UTC hour less 2, kept within -12..11.
		string zone = Environment.GetEnvironmentVariable("TZ");
		// For example, at 14:00 UTC, (14 + 10) % 24 - 12 = -12 gives Etc/GMT-12, which is 12 hours
		// ahead, so 02:00 local. The format "+0;-0" always writes the sign, and 0 as +0.
		Environment.SetEnvironmentVariable("TZ", "Etc/GMT" + ((DateTime.UtcNow.Hour + 10) % 24 - 12).ToString("+0;-0"));
		// Clears the cached local zone so the changed TZ is read again; the finally block does the
		// same after restoring it.
		TimeZoneInfo.ClearCachedData();
		try {
			StartInCity();
			Beatnik pet = AdoptPet();
			Award("(unlock_outfit parisian)");
			Go("clothing_store");
			Assert.NotNull(Find("HUDMgr/UIRoot/ClothingStoreUI"));
			Assert.False(CityNewBlinger.IsBlingerOn(CityNewBlinger.BlingerType.kClothing));

			Tap("HUDMgr/ConversationBubble");
			UnityHost.Step(120);
			Tap("HUDMgr/ConversationBubble");
			// The new hat put on before going to the closet is what the pet remarks on, with an
			// accessory line waiting once the closet opens.
			pet.GetBuilder().SetAccessory(BeatnikAccessories.kHat, "beret");
			Go("closet");
			Assert.Null(Find("HUDMgr/UIRoot/ClothingStoreUI"));
			Assert.NotNull(Find("HUDMgr/UIRoot/ClosetUI"));
			Assert.True(pet.conversation.HasSomethingToSay());
			Assert.Equal(BeatnikConversation.ConversationType.kAccessory, pet.conversation.GetConversationType());
		} finally {
			Environment.SetEnvironmentVariable("TZ", zone);
			TimeZoneInfo.ClearCachedData();
		}
	}

	// The back key closes the dialog on top and nothing else: the scene stays.
	[Fact]
	public void J11_TheBackKeyClosesTheFoodStoresNotEnoughMoneyDialogOnly() {
		StartInCity();
		AdoptPet();
		foreach (string line in new[] { "tap City/food_store/Door", "frames 3", "tap HUDMgr/UIRoot/FoodStoreUI/Grid/pancake", "tap HUDMgr/UIRoot/FoodStoreUI/BuyButton", "frames 2" })
			Program.Command(line);
		Assert.NotNull(Find("HUDMgr/DialogRoot/PositiveChoiceDialog"));
		Program.Command("back");
		Program.Command("frames 10");
		Assert.Null(Find("HUDMgr/DialogRoot/PositiveChoiceDialog"));
		Assert.Equal("food_store", SceneMgr.Instance.GetCurrentSceneType());
	}

	// From the city: the food store's door, two dishes bought, then the kitchen, where each is dropped on the pet's
	// mouth. The first meal is the kitchen's tutorial and costs nothing; the next one comes out of the stock. The
	// first meal also ends the care tutorial, so only the next one fills the pet.
	[Fact]
	public void J44_FoodBoughtInTheStoreAndDroppedOnTheMouthIsEatenWithItsRewards() {
		StartInCity();
		AdoptPet();
		float fullness = 0;
		Inventory.AddCurrency(40, false);
		Tap("City/food_store/Door");
		UnityHost.Step(3);
		Tap("HUDMgr/UIRoot/FoodStoreUI/Grid/pancake");
		Tap("HUDMgr/UIRoot/FoodStoreUI/BuyButton");
		// Two pancakes at the store's price of 20 use up the 40.
		Tap("HUDMgr/UIRoot/FoodStoreUI/BuyButton");
		Assert.Equal(2, Inventory.GetNumFood("pancake"));

		Go("kitchen");
		Tap("HUDMgr/UIRoot/FoodInventoryUI/FoodTab");
		for (int meal = 1; meal <= 2; meal++) {
			if (meal == 2) {
				// Fullness is lowered and read just before the second meal, and it must rise by
				// 0.25 from there.
				PetcareMgr.Instance.ModifyActiveBeatnikFullness(-0.5f);
				fullness = PetcareMgr.Instance.GetFullness();
			}
			Tap("HUDMgr/UIRoot/FoodInventoryUI/Grid/pancake");
			GameObject food = Find("Kitchen/Food");
			UnityHost.Press(food);
			// Feeding is a drag: press on the food, move to the feed zone, release, then two
			// frames for the food to go.
			UnityHost.MoveTo(UnityEngine.Object.FindObjectOfType<Kitchen>().GetFeedZone().gameObject);
			UnityHost.Release();
			UnityHost.Step(2);
			Assert.False(food.activeSelf);
		}
		Assert.Equal(1, Inventory.GetNumFood("pancake"));
		Assert.Equal(fullness + 0.25f, PetcareMgr.Instance.GetFullness(), 3);
		Assert.False(Profile.GetValue("kitchen_tutorial", true));
	}

	// Garbage the full pet refuses (twice) goes at the end of its clip; the next dish, picked at its table scale, is dragged
	// onto the return box in one move, then picked again and fed.
	[Fact]
	public void J44_RefusedGarbageGoesAndTheNextDishIsReturnedToTheBoxThenFed() {
		StartInCity();
		AdoptPet();
		// Marking the kitchen tutorial done means the first meal here is not the free tutorial
		// one.
		Profile.SetValue("kitchen_tutorial", false);
		Inventory.ModifyNumIngredients("egg", 4);
		var events = new System.Collections.Generic.List<string>();
		EventMgr.Instance.OnEvent += events.Add;
		Go("kitchen");
		const string ui = "tap HUDMgr/UIRoot/FoodInventoryUI/";
		// Makes one garbage dish from two eggs, then gives 40 frames for it to be refused and go.
		// The script runs this twice, using the 4 eggs.
		string[] garbage = { ui + "IngredientsTab", ui + "Grid/egg", ui + "Grid/egg", "tap HUDMgr/UIRoot/KitchenMixUI/MixButton", "frames 40" };
		foreach (string line in garbage.Concat(garbage).Concat(new[] { ui + "FoodTab", ui + "Grid/apple", "press Kitchen/Food", "move Kitchen/ReturnBox", "release", "frames 5",
			ui + "Grid/apple", "press Kitchen/Food", "move ActiveBeatnik/MouthBone/FeedZone", "release" }))
			Program.Command(line);
		// Only these two food_ events are expected: the refused garbage raises none, and the apple
		// is returned once, then eaten.
		Assert.Equal(new[] { "food_returned_apple", "food_eaten_apple" }, events.Where(e => e.StartsWith("food_")));
	}

	[Fact]
	public void J45_TwoIngredientsMakeTheRecipesDishAndAWrongPairMakesGarbage() {
		StartInCity();
		AdoptPet();
		Inventory.ModifyNumIngredients("egg", 3);
		Inventory.ModifyNumIngredients("flour", 1);
		Go("kitchen");
		const string ui = "HUDMgr/UIRoot/";
		Assert.Null(UnityHost.FindPath(ui + "KitchenMixUI/MixButton"));
		Tap(ui + "FoodInventoryUI/Grid/flour");
		Tap(ui + "FoodInventoryUI/Grid/egg");
		Tap(ui + "KitchenMixUI/MixButton");
		// Flour and egg make a pancake: 1 pancake, eggs 3 → 2, flour 1 → 0, and one crafted food
		// type.
		Assert.Equal(1, Inventory.GetNumFood("pancake"));
		Assert.Equal(2, Inventory.GetNumIngredients("egg"));
		Assert.Equal(0, Inventory.GetNumIngredients("flour"));
		Assert.Equal(1, Profile.GetValue("crafted_food_types", 0));
		Assert.True(Find("Kitchen/CraftingPoof").GetComponent<ParticleSystem>().isPlaying);

		Tap(ui + "FoodInventoryUI/IngredientsTab");
		Tap(ui + "FoodInventoryUI/Grid/egg");
		Tap(ui + "FoodInventoryUI/Grid/egg");
		Tap(ui + "KitchenMixUI/MixButton");
		// Two eggs make garbage. Both eggs are used, none goes into the food stock, and the food
		// plays its trash animation.
		Assert.Equal(0, Inventory.GetNumIngredients("egg"));
		Assert.Equal(0, Inventory.GetNumFood("garbage"));
		Assert.True(Find("Kitchen/Food").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("foodTrash"));
		Assert.True(Find("Kitchen/BadCraftingPoof").GetComponent<ParticleSystem>().isPlaying);
	}

	[Fact]
	public void J37_TheSkyBurstsWhileMusicPlaysAndSnowsWithTheWinterSkin() {
		string music = Directory.CreateDirectory(Path.Combine(dataDir, "music")).FullName;
		using (var w = new BinaryWriter(File.Create(Path.Combine(music, "Band - Tune.wav")))) {
			// Writes a PCM WAV header: RIFF size 36 + data, mono, 8000 Hz, 16-bit, 16000 bytes a
			// second, block align 2. The 160000 data bytes of silence make 10 seconds.
			w.Write("RIFF".ToCharArray()); w.Write(36 + 160000); w.Write("WAVEfmt ".ToCharArray());
			w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16);
			w.Write("data".ToCharArray()); w.Write(160000); w.Write(new byte[160000]);
		}
		Environment.SetEnvironmentVariable("MUSIC_DIR", music);
		StartInCity();
		SkinMgr.Instance.currentSkin = VisualSkins.Default;
		MasterMusicPlayer.Instance.Play(new LocalPlaylist(LocalMusicPlayer.Instance.songList));
		UnityHost.Step(2);
		Assert.NotNull(Find("City/Skies/Burst"));
		Assert.Null(Find("City/Skies/Sky"));

		SkinMgr.Instance.currentSkin = VisualSkins.Winter;
		MasterMusicPlayer.Instance.Pause();
		UnityHost.Step(2);
		Assert.NotNull(Find("City/Skies/Sky"));
		Assert.Null(Find("City/Skies/Burst"));
		MasterMusicPlayer.Instance.Resume();
		// Resumed for 30 frames, the winter sky snows and runs its aurora animation.
		UnityHost.Step(30);
		Assert.True(Find("City/Skies/Snow").GetComponent<ParticleSystem>().enableEmission);
		Assert.True(Find("City/Skies/Aurora").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("aurora_sky_winter"));
	}

	[Fact]
	public void J46_TheCatalogueShowsItsIconsPricesAndRecipesAndABoughtRecipeIsOwned() {
		StartInCity();
		Inventory.AddCurrency(50, false);
		Go("food_store");
		const string ui = "HUDMgr/UIRoot/FoodStoreUI/";
		Assert.NotNull(Find(ui + "Grid/apple/Icon").GetComponent<UITexture>().mainTexture);
		Tap(ui + "RecipesTab");
		// The Recipes tab lists only recipes: the pancake recipe costs 50, and the apple is not
		// listed.
		Assert.Equal("50", Find(ui + "Grid/pancake/Label").GetComponent<UILabel>().text);
		Assert.Null(Find(ui + "Grid/apple"));
		Tap(ui + "Grid/pancake");
		Tap(ui + "BuyButton");
		Assert.True(Inventory.HasRecipe("pancake"));
		Assert.Null(Find(ui + "Grid/pancake"));
	}

	// The player's own pet, saved to the cloud, is a friend's pet the next time round.
	[Fact]
	public void J36_AWalkerShowsAFriendsPetOrARandomOneAndAPokeTogglesTheName() {
		StartInCity();
		AdoptPet().GetBrain().SetName("Ziggy");
		int puts = server.PutCount;
		SaveData.Instance.Save();
		// Waits up to 100 frames for two more PUTs to reach the test server; its last public save
		// then becomes friend1's data.
		for (int i = 0; i < 100 && server.PutCount < puts + 2; i++) UnityHost.Step(1);
		server.AddFriend("friend1", server.LastPublicSave);
		RestartInCity();

		CityWalkingBeatnik[] walkers = UnityEngine.Object.FindObjectsOfType<CityWalkingBeatnik>();
		// The friend's save comes over the network after the Play button's sign-in, while the city loads; a walker
		// shows it once it is built or rebuilt after that.
		Until(() => walkers.Any(w => w.isSomePlayersBeatnik));
		// Exactly one walker shows the friend's pet and one a random pet, or Single fails.
		CityWalkingBeatnik friend = walkers.Single(w => w.isSomePlayersBeatnik);
		CityWalkingBeatnik stranger = walkers.Single(w => !w.isSomePlayersBeatnik);
		Assert.Equal("Ziggy", friend.nameMesh.text);
		Assert.Equal("", stranger.nameMesh.text);

		UnityHost.Tap(friend.beatnik.gameObject);
		// A poke switches the label to the friend's player name and counts one unique poke and one
		// unique friend poke.
		Assert.Equal(friend.playerName, friend.nameMesh.text);
		Assert.Equal(1, Profile.GetValue("city_unique_poke_count", 0));
		Assert.Equal(1, Profile.GetValue("city_friend_unique_poke_count", 0));
	}

	[Fact]
	public void J40_ClothesUnlockByLevelGenreListensOrOwningAndAnInAppOutfitOnlyByOwning() {
		StartInCity();
		Beatnik pet = AdoptPet();
		Assert.NotNull(Accessory.GetAccessoryIcon("beret"));
		Assert.NotNull(Outfit.GetIcon("parisian"));
		Assert.True(Accessory.IsUnlocked("beret"));

		Assert.False(Accessory.IsUnlocked("tophat"));
		Award("(genre_listens hiphop 1)");
		Assert.True(Accessory.IsUnlocked("tophat"));

		Assert.False(Outfit.IsUnlocked("dapper"));
		pet.GetBrain().SetReceivedRewardsLevel(3);
		Assert.True(Outfit.IsUnlocked("dapper"));

		Assert.False(Outfit.IsUnlocked("parisian"));
		Inventory.AddOutfit("parisian");
		Assert.True(Outfit.IsUnlocked("parisian"));
	}
}
