/*
 * Drives the game through its UI and its managers to check the pet's behaviour from start to
 * finish. Helpers boot the game through the title (Play) and make, keep and name a pet (CreatePet,
 * NameAs, NewPet). Say reads the pet's speech through the conversation's token event. Rub, Press
 * and Release fake touch input by setting the mouse state and stepping frames. Most tests begin
 * with NewPet, then call managers such as PetcareMgr, UnlockMgr or SceneMgr directly and assert on
 * save data, profile values and scene objects. Tests that need time away hook the presave event,
 * then Restart and Play(false).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The pet's jobs: creation, roster, config, look, animation, voice, speech, chatter; furniture, cleaning, walking,
// the care engine, the need meters and the bath. Each starts as Program does and plays from the title.
public class PetTests : GameTest {
	/// <summary>
	/// Path prefix of the popup root. Popups made from prefabs are found under it by their
	/// "(Clone)" names.
	/// </summary>
	const string Popups = "HUDMgr/PopupMgr/UIRoot/";
	/// <summary>
	/// Read afresh on each use, so after a restart it gives the pet that was loaded, not the
	/// earlier one.
	/// </summary>
	Beatnik Pet { get { return BeatnikMgr.Instance.currentBeatnik; } }
	string SceneType { get { return SceneMgr.Instance.currentSceneType; } }

	/// <summary>
	/// Fails the test with the path in the message when nothing active is there. Otherwise it taps
	/// and steps one frame, so the tap's handlers have run before the next check.
	/// </summary>
	static void Tap(string path) {
		GameObject go = UnityHost.FindPath(path);
		Assert.True(go != null, "no active object at " + path);
		UnityHost.Tap(go);
		UnityHost.Step(1);
	}

	// Starts as Program does (unless restarted) and plays from the title on.
	void Play(bool boot = true) {
		// The server is started only when none exists yet, so a restarted game reuses the one it
		// already has.
		if (server == null) StartServer();
		// Restart tests pass false so that Start is not run again after Restart.
		if (boot) Start();
		Until(() => UnityHost.FindPath("Title/UIRoot/PlayButton") != null);
		UnityHost.Tap(UnityHost.FindPath("Title/UIRoot/PlayButton"));
		// KeepLocalSave always returns false, so it works only through its side effect: whenever
		// the cloud-save choice is shown it gets answered, and the wait ends once the scene is
		// neither title nor intro.
		Until(() => KeepLocalSave() || SceneType != "title" && SceneType != "intro");
		InScene();
	}

	// Where the cloud copy is newer than the device's (a start after time away), the player keeps the device's.
	static bool KeepLocalSave() {
		// Looked up on every poll. It is null while the choice isn't shown, and then nothing is
		// tapped.
		GameObject local = UnityHost.FindPath("Title/UIRoot/CloudSaveUI/LocalButton");
		if (local != null) {
			UnityHost.Tap(local);
			UnityHost.Tap(UnityHost.FindPath("HUDMgr/DialogRoot/PositiveChoiceDialog/CenterButton"));
		}
		return false;
	}

	// Once the loading screen has gone and the scene has the focus.
	void InScene() {
		// The current scene must exist and its focusable object must be active. Five more frames
		// then pass before the caller goes on.
		Until(() => SceneMgr.Instance.GetCurrentScene() && SceneMgr.Instance.GetCurrentScene().focusable.GetActive());
		UnityHost.Step(5);
	}

	// In the creator: a body, a colour and a personality, Create, then the newborn's first line read.
	void CreatePet(string personality) {
		Tap("HUDMgr/UIRoot/SelectionUI/BodyRow/tall");
		Tap("HUDMgr/UIRoot/SelectionUI/ColorRow/ocean");
		Tap("HUDMgr/UIRoot/SelectionUI/PersonalityRow/" + personality);
		Tap("HUDMgr/UIRoot/SelectionUI/CreateButton");
		Until(() => UnityHost.FindPath("HUDMgr/ConversationBubble") != null);
		// The save is still empty at this point. J17 shows the count becomes 1 only once the pet
		// has been kept and named.
		Assert.Equal(0, SaveData.Instance.GetPublicData().GetBeatnikDataCount());
		// Taps the newborn's first line open and shut, so the bubble is gone before the popups
		// that follow.
		Say();
	}

	void NameAs(string name) {
		// The name is sent to the input as an Insert message, as if typed, and Confirm then
		// submits it.
		UnityHost.FindPath(Popups + "TextEntryPopup(Clone)/Input").SendMessage("Insert", name);
		Tap(Popups + "TextEntryPopup(Clone)/Confirm");
	}

	// A new player's pet, kept and named Ziggy, in the apartment.
	void NewPet(string personality = "grumpy") {
		Play();
		CreatePet(personality);
		// LeftOption answers the popup that follows creation by keeping the pet.
		Tap(Popups + "OptionsPopup(Clone)/LeftOption");
		NameAs("Ziggy");
		Until(() => SceneType == "apartment");
		InScene();
	}

	// The pet's pending line: the bubble is tapped open, typed out and tapped shut.
	string Say() {
		string said = null;
		// Each displayed token overwrites said, so the result is the last token shown, or null if
		// none was shown.
		BeatnikConversation.SpeechHandler heard = (s, a) => said = a.token;
		Pet.conversation.OnTokenDisplayed += heard;
		UnityHost.Step(2);
		Tap("HUDMgr/ConversationBubble");
		// Ninety frames let the line type out before the second tap closes the bubble.
		UnityHost.Step(90);
		Tap("HUDMgr/ConversationBubble");
		UnityHost.Step(2);
		// Unhooked so that lines spoken later in the test don't write into this call's variable.
		Pet.conversation.OnTokenDisplayed -= heard;
		return said;
	}

	// A finger held on the object and rubbed to and fro for the given seconds, then lifted.
	static void Rub(GameObject go, float seconds) {
		Input.SetMouseButton(0, true);
		go.SendMessage("OnMouseDown");
		// Each second of rubbing is 30 frames, and the pointer jumps between x 600 and 640 on
		// every frame. For example, 2 seconds gives 60 frames and 60 moves.
		for (int i = 0; i < seconds * 30; i++) {
			Input.mousePosition = new Vector3(i % 2 == 0 ? 600 : 640, 360, 0);
			UnityHost.Step(1);
		}
		Input.SetMouseButton(0, false);
		go.SendMessage("OnMouseUp");
		UnityHost.Step(1);
	}

	// The device stays off this long before the next start: the time saved on quitting lies that far back.
	void AwayBeforeNextStart(float hours) {
		// Every later save overwrites the last app time with now minus hours × 3600 seconds; for
		// example, 9 hours puts it 32400 seconds back. The handler stays hooked, so it has to be
		// added before the Restart whose save it must change.
		SaveData.Instance.OnDataPresave += (s, e) => Profile.SetLastAppTime(TimeMgr.Instance.GetUtcSeconds() - (long)(hours * 3600));
	}

	// The pet care tutorial is over (the first meal's task and its rewards): the meters move.
	void CareTutorialDone() {
		// Completes the first_meal task directly, without playing through the tutorial's steps.
		TaskMgr.Instance.GetTask("first_meal").CompleteTask();
	}

	// A press and a release of the finger at a point of the screen.
	static void Press(Vector3 at) {
		// The pointer is moved before the button goes down, so the press lands at that point. One
		// frame then lets the input be read.
		Input.mousePosition = at;
		Input.SetMouseButton(0, true);
		UnityHost.Step(1);
	}

	static void Release(Vector3 at) {
		Input.mousePosition = at;
		Input.SetMouseButton(0, false);
		UnityHost.Step(1);
	}

	/// <summary>
	/// Projects the centre of the component's collider bounds through the main camera, so a press
	/// there lands on that collider.
	/// </summary>
	static Vector3 OnScreen(Component c) { return Camera.main.WorldToScreenPoint(c.collider.bounds.center); }

	/// <summary>
	/// The first apartment's data in the private save. Its furniture map is keyed "type/name", for
	/// example "seating/beanbag".
	/// </summary>
	ApartmentSerializedData Apartment { get { return SaveData.Instance.GetPrivateData().GetApartmentData(0); } }

	[Fact]
	public void J17_PetIsCreatedKeptNamedSavedAndMovesIntoTheApartment() {
		Play();
		// With only a personality picked, Create makes no pet.
		Tap("HUDMgr/UIRoot/SelectionUI/PersonalityRow/cheery");
		Tap("HUDMgr/UIRoot/SelectionUI/CreateButton");
		Assert.Null(Pet);
		CreatePet("grumpy");
		Tap(Popups + "OptionsPopup(Clone)/LeftOption");
		// A name made only of spaces is refused, and nothing is saved.
		NameAs("   ");
		Assert.Equal(0, SaveData.Instance.GetPublicData().GetBeatnikDataCount());
		NameAs("Ziggy");
		Until(() => SceneType == "apartment");

		Assert.Equal(1, SaveData.Instance.GetPublicData().GetBeatnikDataCount());
		BeatnikPublicData saved = SaveData.Instance.GetPublicData().GetBeatnikData(0);
		// Assert.Same: the saved entry is the very object the live pet holds.
		Assert.Same(Pet.GetPublicData(), saved);
		// The eyes take the personality's name, eyes_grumpy here.
		Assert.Equal(new[] { "Ziggy", "tall", "ocean", "grumpy", "eyes_grumpy", "legs_stubby" }, new[] { saved.GetName(),
			saved.GetPart(BeatnikParts.kBody), saved.GetColorPalette(), saved.GetPersonality(), saved.GetPart(BeatnikParts.kEyes), saved.GetPart(BeatnikParts.kLegs) });
		Assert.InRange(saved.GetSliderValue("height"), 0.3f, 0.7f);
		// A new pet starts at 0.6 happiness.
		Assert.Equal(0.6f, Pet.brain.GetHappiness(), 3);
		Assert.True(Profile.GetValue("has_created_beatnik", false));
		Assert.True(Pet.gameObject.activeInHierarchy);
	}

	[Fact]
	public void J18_SavedPetComesBackOnTheNextStartPlacedInTheScene() {
		NewPet();
		// After Restart, Play(false) leads to the apartment, so this pet must come from the save
		// and not from the creator.
		Restart();
		Play(false);

		Assert.Single(BeatnikMgr.Instance.GetPlayerBeatniks());
		Assert.Equal("Ziggy", Pet.brain.GetName());
		Assert.Equal("tall", Pet.builder.GetPart(BeatnikParts.kBody));
		Assert.True(Pet.IsPlayerBeatnik() && Pet.gameObject.activeInHierarchy);
		// The pet stands exactly at the scene's beatnik transform.
		Assert.Equal(SceneMgr.Instance.GetCurrentScene().beatnikTrans.position, Pet.transform.position);
	}

	[Fact]
	public void J19_ConfigGivesThePartsThatSuitABody() {
		Play();
		BeatnikDataMgr data = BeatnikDataMgr.Instance;

		// Compatible parts depend on the body: blob has one legs option and tall has two.
		Assert.Equal(new[] { "legs_stubby" }, data.GetCompatibleParts(BeatnikParts.kLegs, "blob"));
		Assert.Equal(new[] { "legs_stubby", "legs_long" }, data.GetCompatibleParts(BeatnikParts.kLegs, "tall"));
		Assert.Equal(new[] { "cheery", "grumpy" }, data.personalities);
		Assert.Equal(new[] { "blob", "tall" }, data.bodyTypes);
		Assert.Equal("LegL", data.partMeshes[BeatnikParts.kLegs]["left"]);
		// Checks the blue channel of the ocean palette's text colour.
		Assert.Equal(0.8f, data.paletteTextColor["ocean"].b, 3);
		Assert.True(Outfit.IsInOutfit("beret"));
	}

	[Fact]
	public void J20_LookFollowsPartsPaletteSlidersAndDirtAndRandomizeStaysCompatible() {
		NewPet();
		BeatnikBuilder builder = Pet.builder;
		Func<string, Material> mesh = name => Pet.transform.Find(name).renderer.material;

		// Arms show only once evolved (the part set).
		Assert.False(Pet.transform.Find("Arms").renderer.enabled);
		// Setting an arms part turns the renderer on.
		builder.SetPart(BeatnikParts.kArms, "arms_short");
		Assert.True(Pet.transform.Find("Arms").renderer.enabled);
		builder.SetPart(BeatnikParts.kBody, "blob");
		builder.SetColorPalette("sunny");
		builder.SetSliderValue("height", 0.25f);
		Assert.True(Pet.transform.Find("Body_blob").gameObject.activeSelf);
		Assert.False(Pet.transform.Find("Body_tall").gameObject.activeSelf);
		Assert.Equal(0.8f, mesh("Eyes").GetColor("_Primary").g, 3);
		Assert.Equal(0.25f, Pet.GetPublicData().GetSliderValue("height"));

		// Low cleanliness shows up as dirt on the next frame: 0.1 cleanliness gives a _dirt_mul of
		// 0.75 on the body's material.
		Pet.brain.SetCleanliness(0.1f);
		UnityHost.Step(1);
		Assert.Equal(0.75f, mesh("Body_blob").GetFloat("_dirt_mul"), 3);

		// Twenty random looks. Each part is checked against the compatible list for that look's
		// body, and the eyes must always be named after the personality.
		for (int i = 0; i < 20; i++) {
			Pet.Randomize();
			string body = builder.GetPart(BeatnikParts.kBody);
			for (int p = 0; p < (int)BeatnikParts.kNum; p++)
				Assert.Contains(builder.GetPart((BeatnikParts)p), BeatnikDataMgr.Instance.GetCompatibleParts((BeatnikParts)p, body));
			Assert.Equal(builder.GetPart(BeatnikParts.kEyes), "eyes_" + Pet.brain.GetPersonality());
		}
	}

	[Fact]
	public void J21_PokeAndPettingPlayTheirAnimationsCountAndCheerThePetOnceTheTutorialIsOver() {
		NewPet();
		UnityHost.Tap(Pet.gameObject);
		UnityHost.Step(1);
		// Before the tutorial is done, a poke plays its animation but leaves happiness at 0.6.
		Assert.Equal(BeatnikAnimationController.AnimationState.kPoking, Pet.animationController.state);
		Assert.True(Pet.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("poke"));
		Assert.Equal(0.6f, Pet.brain.GetHappiness(), 5);
		// Forty frames let the poke finish.
		UnityHost.Step(40);

		CareTutorialDone();
		UnityHost.Tap(Pet.gameObject);
		UnityHost.Tap(Pet.gameObject);
		Assert.Equal(2, Profile.GetValue("poke_count", 0));
		// The two taps count twice in poke_count, while happiness is expected at 0.6 + 0.1 / (0.6
		// × 40) = 0.6 + 0.1/24 ≈ 0.60417.
		Assert.Equal(0.6f + 0.1f / (0.6f * 40), Pet.brain.GetHappiness(), 5);

		float before = Pet.brain.GetHappiness();
		Rub(Pet.gameObject, 2f);
		Assert.Equal(BeatnikAnimationController.AnimationState.kPetting, Pet.animationController.state);
		// Two seconds of rubbing (60 frames) must log between 1.5 and 2.1 seconds of pet_time.
		Assert.InRange(Profile.GetValue("pet_time", 0f), 1.5f, 2.1f);
		Assert.True(Pet.brain.GetHappiness() > before);
		// Thirty frames after the finger is lifted, the pet is idle again.
		UnityHost.Step(30);
		Assert.Equal(BeatnikAnimationController.AnimationState.kIdle, Pet.animationController.state);
	}

	[Fact]
	public void J22_VoiceFitsStateAndPersonalityWithABurpWhenGassyAndNoneWhenSilenced() {
		NewPet();
		AudioSource voice = Pet.GetComponent<AudioSource>();
		UnityHost.Tap(Pet.gameObject);
		// The clip's name joins the state with the personality: poke_grumpy.
		Assert.Equal("poke_grumpy", voice.clip.name);
		Assert.True(voice.isPlaying);
		UnityHost.Step(40);

		// While the gassy buff is active, the same poke plays a burp.
		Profile.CreateBuff("gassy_beatnik_food_buff", 1f, 10f);
		UnityHost.Tap(Pet.gameObject);
		Assert.Equal("burp_grumpy", voice.clip.name);
		UnityHost.Step(40);

		// The voice is stopped first, so isPlaying after the silenced tap can only come from that
		// tap.
		voice.Stop();
		Pet.GetComponent<BeatnikAudioReactions>().SetSilenced(true);
		UnityHost.Tap(Pet.gameObject);
		Assert.False(voice.isPlaying);
	}

	[Fact]
	public void J23_BubbleTypesThePersonalitysLineWithTheNameAndItsEmotion() {
		NewPet("cheery");
		string shown = null, emotion = null;
		// The ?? keeps only the first emotion change.
		Pet.brain.OnEmotionChanged += (b, e) => emotion = emotion ?? e.emotion;
		Tap("HUDMgr/ConversationBubble");
		UnityHost.Step(90);
		shown = UnityHost.FindPath("HUDMgr/ConversationBubble/Text").GetComponent<UILabel>().text;
		Tap("HUDMgr/ConversationBubble");
		UnityHost.Step(2);

		// The label's text wraps the name in colour codes, so only its ending is compared.
		Assert.EndsWith("]This place is great! And I'm [0066CC]Ziggy[-]![FFFFFF]", shown);
		Assert.Equal("happy", emotion);
		Assert.True(Pet.brain.HasSpokenToken("just_moved_in"));
		Assert.True(Profile.GetValue("chatted_with_beatnik", false));
		Assert.Null(UnityHost.FindPath("HUDMgr/ConversationBubble"));

		// Of the two queued lines, the one given 0 is said rather than the holiday given -1.
		Pet.conversation.WantToSpeak("gen_chat_react_1", 0);
		Pet.conversation.WantToSpeak("holiday_christmas", -1);
		Assert.Equal("gen_chat_react_1", Say());
	}

	[Fact]
	public void J7_ANewSaveHasNoTimeAway_ItsPetIsNotWelcomedBack() {
		NewPet();
		Say();
		// At a target rate of 1, 241 frames pass before the rate goes back to 30. A new save has
		// no time away, so welcome_back_1 must not be what is said.
		Application.targetFrameRate = 1;
		UnityHost.Step(241);
		Application.targetFrameRate = 30;
		Assert.NotEqual("welcome_back_1", Pet.conversation.HasSomethingToSay() ? Say() : null);
	}

	[Fact]
	public void J24_ChatterWelcomesBackForgetsPastHolidaysAndComplainsWhenBored() {
		NewPet();
		Say();
		Pet.brain.AddSpokenToken("holiday_halloween");
		AwayBeforeNextStart(9);
		Restart();
		Play(false);
		// The date is the device's own: on an ordinary day last Halloween's line is forgotten, on a holiday its line comes first.
		var holidays = new Dictionary<int, string> { { 101, "holiday_newyearsday" }, { 214, "holiday_valentines" },
			{ 704, "holiday_fourthjuly" }, { 1031, "holiday_halloween" }, { 1225, "holiday_christmas" }, { 1231, "holiday_newyearseve" } };
		string today;
		// The key is month × 100 + day; for example, 31 October gives 1031. On any other day
		// TryGetValue leaves today null.
		holidays.TryGetValue(DateTime.Now.Month * 100 + DateTime.Now.Day, out today);

		// Last Halloween's spoken token is kept only when today is one of the listed holidays.
		Assert.Equal(today != null, Pet.brain.HasSpokenToken("holiday_halloween"));
		// On a holiday other than Halloween, that holiday's line comes first. On Halloween itself,
		// whose token is already spoken, and on ordinary days, the welcome-back line comes first.
		Assert.Equal(today != null && today != "holiday_halloween" ? today : "welcome_back_1", Say());

		CareTutorialDone();
		// Happiness is brought to 0.07 by adding the gap from its current value, and fullness is
		// raised by 1.
		PetcareMgr.Instance.ModifyActiveBeatnikHappiness(0.07f - Pet.brain.GetHappiness());
		PetcareMgr.Instance.ModifyActiveBeatnikFullness(1f);
		// The fixed seed makes the choice of chatter lines repeat from run to run.
		UnityEngine.Random.Seed(8);
		var said = new List<string>();
		Application.targetFrameRate = 1;
		// Up to ten rounds of 241 frames each, stopping once max_bored_1 is said. Every line said
		// must be one of the three listed.
		for (int i = 0; i < 10 && !said.Contains("max_bored_1"); i++) {
			UnityHost.Step(241);
			Application.targetFrameRate = 30;
			said.Add(Say());
			Application.targetFrameRate = 1;
		}
		Application.targetFrameRate = 30;
		Assert.Contains("max_bored_1", said);
		Assert.All(said, s => Assert.Contains(s, new[] { "max_bored_1", "gen_chat_react_1", "wanna_play_mini_D_1" }));
	}

	[Fact]
	public void J26_FurnitureIsSelectedMovedAndDeletedAndTheApartmentKeepsIt() {
		NewPet();
		// Written into the save map, then the scene is reloaded so the apartment builds the piece
		// from that data.
		Apartment.furniture["seating/beanbag"] = new FurnitureItem { type = "seating", name = "beanbag" };
		SceneMgr.Instance.ReloadActiveScene();
		InScene();
		Furniture piece = UnityEngine.Object.FindObjectsOfType<Furniture>().Single();
		Assert.True(Apartment.furniture["seating/beanbag"].hasBeenPlaced);
		Vector3 start = piece.transform.position, nowhere = new Vector3(5, 5, 0);

		// A press and release on the piece selects it and brings up the mover handle.
		Press(OnScreen(piece));
		Release(OnScreen(piece));
		ApartmentFurnitureMover mover = UnityEngine.Object.FindObjectOfType<ApartmentFurnitureMover>();
		Press(OnScreen(mover));
		// A drag of 100 px left and 50 px down in screen space, starting at the handle.
		Vector3 to = Input.mousePosition + new Vector3(-100, -50, 0);
		Input.mousePosition = to;
		UnityHost.Step(1);
		Release(to);
		// A tap on empty screen at (5, 5) ends the move. After that, the piece's new x and y are
		// in the save.
		Press(nowhere);
		Release(nowhere);
		Assert.NotEqual(start.x, piece.transform.position.x);
		Assert.Equal(piece.transform.position.x, Apartment.furniture["seating/beanbag"].positionX);
		Assert.Equal(piece.transform.position.y, Apartment.furniture["seating/beanbag"].positionY);

		Press(OnScreen(piece));
		Release(OnScreen(piece));
		// Selecting the piece again shows the delete control. Tapping it empties both the save map
		// and the scene.
		ApartmentFurnitureX x = UnityEngine.Object.FindObjectOfType<ApartmentFurnitureX>();
		Press(OnScreen(x));
		Release(OnScreen(x));
		Assert.Empty(Apartment.furniture);
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<Furniture>());
	}

	[Fact]
	public void J27_OwnedFurnitureIsPreviewedAddedAndPlacedInTheApartment() {
		NewPet();
		SceneMgr.Instance.GoToScene("furniture");
		InScene();
		// Tapping an owned item in the grid puts a preview clone on the floor.
		Tap("HUDMgr/UIRoot/FurnitureInventoryUI/Grid/beanbag");
		Assert.NotNull(UnityHost.FindPath("Furniture/FurnitureRoot/Floor/beanbag(Clone)"));
		Tap("HUDMgr/UIRoot/FurnitureInventoryUI/AddButton");
		// Add counts one piece in apartment_furniture and brings up the in-apartment marker and
		// the Remove button.
		Assert.Equal(1, Profile.GetValue("apartment_furniture", 0));
		Assert.NotNull(UnityHost.FindPath("Furniture/AlreadyInApartment"));
		Assert.NotNull(UnityHost.FindPath("HUDMgr/UIRoot/FurnitureInventoryUI/RemoveButton"));

		SceneMgr.Instance.GoToScene("apartment");
		InScene();
		Furniture piece = UnityEngine.Object.FindObjectsOfType<Furniture>().Single();
		Assert.Equal("beanbag", piece.furnitureName);
		Assert.True(Apartment.furniture["seating/beanbag"].hasBeenPlaced);
		// Back in the apartment, the piece is placed somewhere between x -4 and 4.
		Assert.InRange(piece.transform.position.x, -4f, 4f);
	}

	[Fact]
	public void J28_ADirtyPetsApartmentIsScrubbedSpotBySpotUntilThePetIsClean() {
		NewPet();
		CareTutorialDone();
		// Twenty-four hours away leaves the pet critically dirty.
		AwayBeforeNextStart(24);
		Restart();
		Play(false);
		Assert.Equal("apartment", SceneType);
		Assert.True(PetcareMgr.Instance.GetActiveBeatnikDirtyCritical());
		// The bathroom is refused: the scene stays apartment, and the negative dialog is closed.
		SceneMgr.Instance.GoToScene("bathroom");
		UnityHost.Step(2);
		Assert.Equal("apartment", SceneType);
		Tap("HUDMgr/DialogRoot/NegativeDialog/CloseButton");

		// Only active spots count, and there are three. Each is rubbed for 1.5 s (45 frames), and
		// the pet stays dirty and not yet cleaned until the last one.
		DirtySpot[] spots = UnityEngine.Object.FindObjectsOfType<DirtySpot>().Where(d => d.gameObject.activeInHierarchy).ToArray();
		Assert.Equal(3, spots.Length);
		foreach (DirtySpot spot in spots) {
			Assert.True(PetcareMgr.Instance.GetActiveBeatnikDirty());
			Assert.False(Profile.GetValue("beatnik_got_cleaned", false));
			Rub(spot.gameObject, 1.5f);
		}
		UnityHost.Step(20);
		Assert.All(spots, d => Assert.False(d.gameObject.activeSelf));
		Assert.False(PetcareMgr.Instance.GetActiveBeatnikDirty() || PetcareMgr.Instance.GetActiveBeatnikDirtyCritical());
		// Scrubbing the apartment leaves the pet's cleanliness at 0.5.
		Assert.Equal(0.5f, Pet.brain.GetCleanliness(), 3);
		Assert.True(Profile.GetValue("apartment_got_cleaned", false) && Profile.GetValue("beatnik_got_cleaned", false));
	}

	[Fact]
	public void J29_PetWalksTheApartmentOnceTheTutorialUnlocksItAndStopsToTalk() {
		NewPet();
		float x = Pet.transform.position.x;
		// 630 frames, 21 seconds at the 30 per second that Rub also uses, pass without the unlock,
		// and the pet stays where it is.
		UnityHost.Step(21 * 30);
		Assert.Equal(x, Pet.transform.position.x);

		// Once hud_cleanliness is unlocked and the pending line is read, walking must start within
		// 630 frames.
		UnlockMgr.Instance.Unlock("hud_cleanliness");
		Say();
		Until(() => Pet.animationController.state == BeatnikAnimationController.AnimationState.kWalking, 21 * 30);
		UnityHost.Step(10);
		Assert.NotEqual(x, Pet.transform.position.x);

		// A queued line whose bubble is tapped stops the walk, so x stays the same for 30 frames.
		Pet.conversation.WantToSpeak("gen_chat_react_1", 0);
		UnityHost.Step(2);
		Tap("HUDMgr/ConversationBubble");
		x = Pet.transform.position.x;
		UnityHost.Step(30);
		Assert.Equal(x, Pet.transform.position.x);
		Assert.NotEqual(BeatnikAnimationController.AnimationState.kWalking, Pet.animationController.state);
	}

	[Fact]
	public void J30_MetersDrainWhileAwayAndLowOnesKeepThePetFromMinigames() {
		NewPet();
		CareTutorialDone();
		AwayBeforeNextStart(18);
		Restart();
		Play(false);

		// Over 18 hours fullness falls to 0.8 − 0.04 × 18 = 0.08, cleanliness to 0.9 − 0.03 × 18 =
		// 0.36, and happiness to 0.
		Assert.Equal(0.8f - 0.04f * 18, Pet.brain.GetFullness(), 2);
		Assert.Equal(0.9f - 0.03f * 18, Pet.brain.GetCleanliness(), 2);
		Assert.Equal(0f, Pet.brain.GetHappiness());
		Assert.Equal("apartment", SceneType);
		Assert.False(PetcareMgr.Instance.CanPlayMinigames());

		// The arcade is refused, like the bathroom in J28: the scene stays apartment and a
		// negative dialog is shown.
		SceneMgr.Instance.GoToScene("arcade");
		UnityHost.Step(2);
		Assert.Equal("apartment", SceneType);
		Assert.NotNull(UnityHost.FindPath("HUDMgr/DialogRoot/NegativeDialog"));
	}

	[Fact]
	public void J31_NeedMetersShowOnceUnlockedAndTakeThePetToTheBathroomOrKitchen() {
		NewPet();
		// The meter is absent until its unlock.
		Assert.Null(UnityHost.FindPath("HUDMgr/CleanlinessMeter"));
		UnlockMgr.Instance.Unlock("hud_cleanliness");
		UnlockMgr.Instance.Unlock("hud_fullness");
		UnityHost.Step(2);
		// A new pet's cleanliness bar reads 0.9.
		Assert.Equal(0.9f, UnityHost.FindPath("HUDMgr/CleanlinessMeter/Bar").GetComponent<UISlider>().value, 3);

		// Tapping a meter takes the pet to its room: cleanliness goes to the bathroom and fullness
		// to the kitchen.
		Tap("HUDMgr/CleanlinessMeter");
		Until(() => SceneType == "bathroom");
		InScene();
		Tap("HUDMgr/FullnessMeter");
		Until(() => SceneType == "kitchen");
	}

	[Fact]
	public void J32_ScrubbingInTheBathFillsCleanlinessThenShowersAndPaysTheXP() {
		NewPet();
		CareTutorialDone();
		Profile.SetValue("xp_tutorial", false);
		// Cleanliness is lowered by 0.6. Eight seconds of rubbing (240 frames) must then bring it
		// to exactly 1.
		PetcareMgr.Instance.ModifyActiveBeatnikCleanliness(-0.6f);
		SceneMgr.Instance.GoToScene("bathroom");
		InScene();
		int xp = XPMgr.Instance.GetCurrentBeatnikXPThisLevel();

		Rub(Pet.gameObject, 8f);
		Assert.Equal(1f, Pet.brain.GetCleanliness());
		Assert.True(Profile.GetValue("has_cleaned", false));
		Assert.True(UnityHost.FindPath("Bathroom/Shower").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("shower_on"));
		UnityHost.Step(40);
		// Once the shower's 40 frames have run, this level's XP must have grown by 69 or 70.
		Assert.InRange(XPMgr.Instance.GetCurrentBeatnikXPThisLevel() - xp, 69, 70);
	}
}
