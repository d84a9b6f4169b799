using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The debug and editor jobs: the conversation test screen (its IMGUI buttons) and tester, the inspector buttons,
// the cheats; and every scene of the "scenes" data shown through the scene builder.
public class DebugTests : GameTest {

	// The debug language, skin and unlock-all are process-wide: a new start has them off (and no music library).
	public override void Dispose() {
		base.Dispose();
		CheatMgr.allUnlocked = false;
		SkinMgr.useDebugSkin = false;
		typeof(Language).GetField("useDebugLanguage", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		Environment.SetEnvironmentVariable("MUSIC_DIR", null);
	}

	void Play() {
		StartServer();
		Start();
		Until(() => UnityHost.FindPath("Title/UIRoot/PlayButton") != null);
		UnityHost.Tap(UnityHost.FindPath("Title/UIRoot/PlayButton"));
		Until(() => SceneMgr.Instance.currentSceneType != "title");
	}

	static Beatnik NewPet() {
		Beatnik pet = BeatnikMgr.Instance.CreateNewBeatnik();
		BeatnikMgr.Instance.AddBeatnikToSaveData(pet);
		BeatnikMgr.Instance.SetCurrentBeatnik(pet);
		return pet;
	}

	static bool Shown(string type) {
		Scene scene = SceneMgr.Instance.GetCurrentScene();
		return scene && scene.sceneType == type && scene.gameObject.activeInHierarchy;
	}

	static void Click(string button) {
		GUI.Click(button);
		UnityHost.Step(1);
	}

	static string Plain(string text) { return text.Replace("[FFFFFF]", ""); }

	// The pet's line in the bubble: tapped open, typed out, tapped shut.
	static string Say() {
		UnityHost.Tap(UnityHost.FindPath("HUDMgr/ConversationBubble"));
		UnityHost.Step(40);
		string said = UnityHost.FindPath("HUDMgr/ConversationBubble/Text").GetComponent<UILabel>().text;
		UnityHost.Tap(UnityHost.FindPath("HUDMgr/ConversationBubble"));
		UnityHost.Step(2);
		return said;
	}

	[Fact]
	public void J97_TheConversationScreenPicksAPersonalityStepsThroughLinesAndPopupsForcesALanguageAndExitsAndTheTesterLoops() {
		Play();
		Beatnik pet = NewPet();
		Until(() => Shown("apartment"));
		Beatnik dummy = BeatnikMgr.Instance.CreateNewBeatnik();
		ConversationTest screen = Program.Make<ConversationTest>("ConversationTest", c => c.beatnik = dummy);
		UnityHost.Step(1);
		Click("excited");
		Assert.Equal("excited", dummy.GetBrain().GetPersonality());
		Click("grumpy");
		Assert.Equal("eyes_grumpy", dummy.GetBuilder().GetPart(BeatnikParts.kEyes));

		// Each line is offered once, by its grumpy text's token less the personality. The dummy's own greeting
		// goes first; the save puts the real pet back as the current one until a line's button is pressed again.
		DataArray tokens = DataMgr.Instance.GetFileArray("tokens");
		string[] lines = Enumerable.Range(0, tokens.GetNumNodes()).Select(i => tokens.GetArray(i).GetString(0))
			.Where(t => t.EndsWith("_grumpy")).Select(t => t.Replace("_grumpy", "")).ToArray();
		UnityHost.Step(70);
		Click("1/" + lines.Length + "\n" + lines[0]);
		Say();
		Click(">");
		Click("2/" + lines.Length + "\n" + lines[1]);
		Assert.Same(dummy, BeatnikMgr.Instance.currentBeatnik);
		Assert.Contains(TextDataMgr.Instance.GetString(lines[1] + "_grumpy"), Say());

		Click("Toggle mode");
		Click("1/" + DataMgr.Instance.GetFileArray("popups").GetNumNodes() + "\nkeep_beatnik");
		Assert.NotNull(UnityHost.FindPath("HUDMgr/PopupMgr/UIRoot/OptionsPopup(Clone)"));
		Click("fre");
		Assert.Equal("fre", Language.GetLanguageIdentifier());
		Click("EXIT");
		Until(() => Shown("city"));
		UnityEngine.Object.Destroy(screen.gameObject);
		UnityHost.Step(1);
		Assert.Same(pet, BeatnikMgr.Instance.currentBeatnik);

		// The tester asks for the next of its lines each time one has been said (as the bubble has the pet say
		// it), round and round; the pet's own greeting, pending already, goes first.
		string[] lines2 = { "gen_chat_react_1_grumpy", "born_initial_react_1_grumpy" };
		var said = new List<string>();
		pet.conversation.OnTokenSpoken += (sender, args) => said.Add(args.token);
		Program.Make<ConversationTester>("ConversationTester", t => {
			t.conversation = pet.conversation;
			t.conversationTokens = lines2;
		});
		UnityHost.Step(1);
		for (int i = 0; i < 4; i++) {
			pet.conversation.DoSpeak(Vector3.zero);
			pet.conversation.DoneSpeaking();
		}
		Assert.Equal(new[] { lines2[1], lines2[0], lines2[1] }, said.Skip(1));
	}

	// The editor's inspector buttons: each [ScriptButton] of the object calls the method it names with the property's
	// path (further parameters at their defaults); the label picks one, or none picks all.
	static void Press(Component c, string label = null) {
		foreach (FieldInfo f in c.GetType().GetFields())
			foreach (ScriptButtonAttribute b in f.GetCustomAttributes(typeof(ScriptButtonAttribute), true))
				if (label == null || b.ButtonLabel == label) {
					MethodInfo m = c.GetType().GetMethod(b.MethodNameToCall);
					m.Invoke(c, m.GetParameters().Select(p => p.Position == 0 ? f.Name : p.DefaultValue).ToArray());
				}
	}

	[Fact]
	public void J99_InspectorButtonsForceThePetsMetersPlayItsVoiceWriteTheIconAndEveryOtherButtonRuns() {
		Play();
		Beatnik pet = NewPet();
		Until(() => Shown("apartment"));
		Press(pet.brain, "Force Medium Happy");
		Press(pet.brain, "Force Hungry");
		Press(pet.brain, "Force Dirty");
		Assert.Equal(new[] { 0.375f, 0f, 0f }, new[] { pet.brain.GetHappiness(), pet.brain.GetFullness(), pet.brain.GetCleanliness() });
		Press(pet.brain, "Force Clean");
		Assert.Equal(1f, pet.brain.GetCleanliness());

		// A button inside a list entry: the path names the reaction and the personality.
		BeatnikAudioReactions voice = pet.GetComponent<BeatnikAudioReactions>();
		voice.OnPreviewAudio("Reactions.Array.data[0].audioPerPersonality.Array.data[1].DummyButton");
		Assert.Equal(voice.Reactions[0].audioPerPersonality[1].audioClips[0], pet.audio.clip);

		string icon = Path.Combine(Application.dataPath, "out.png");
		Press(Program.Make<GenerateIcons>("IconCamera", g => g.gameObject.AddComponent<Camera>()), "Generate Icons");
		Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(icon).Take(4));
		File.Delete(icon);

		// Every button of the live objects runs as the editor calls it (the creator's, the save's, the skin's...).
		foreach (MonoBehaviour c in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
			if (c.gameObject.activeInHierarchy) Press(c);
		// A context menu item is a method called with no arguments.
		Assert.All(typeof(Program).Assembly.GetTypes().SelectMany(t => t.GetMethods()).Where(m => m.IsDefined(typeof(ContextMenu), false)),
			m => Assert.Empty(m.GetParameters()));
	}

	[Fact]
	public void J100_CheatsUnlockABuildingOrEverythingAdvanceTheTimersAndForceASkin() {
		Play();
		NewPet();
		Until(() => Shown("apartment"));
		SceneMgr.Instance.GoToScene("city");
		Until(() => Shown("city"));
		CityBuilding[] buildings = SceneMgr.Instance.GetCurrentScene().GetComponentsInChildren<CityBuilding>(true);
		buildings.First(b => b.buildingName == "furniture_store").ForceUnlock();
		UnityHost.Step(1);
		Assert.NotNull(UnityHost.FindPath("City/furniture_store_lot/BuildButtonSpot/BuildButton(Clone)"));
		Assert.Null(UnityHost.FindPath("City/clothing_store_lot/BuildButtonSpot/BuildButton(Clone)"));

		// Unlock-all: every gate counts as open and every unlock record is written unlocked.
		Assert.Null(UnityHost.FindPath("HUDMgr/HappinessMeter"));
		CheatMgr.allUnlocked = true;
		CheatMgr.OnCheatUnlock(null, null);
		UnityHost.Step(1);
		Assert.NotNull(UnityHost.FindPath("City/clothing_store_lot/BuildButtonSpot/BuildButton(Clone)"));
		Assert.NotNull(UnityHost.FindPath("HUDMgr/HappinessMeter"));
		Assert.True(UnlockMgr.Instance.GetData("building_coffee_shop").GetUnlocked());

		// A buff's timer runs out in two jumps, as after time away.
		Profile.CreateBuff("bn_multiplier_food_buff", 2f, 600f);
		TimeMgr.Instance.CheatTimeAdvance(300f);
		Assert.Equal(2f, Profile.GetBuffVal("bn_multiplier_food_buff"));
		TimeMgr.Instance.CheatTimeAdvance(300f);
		Assert.Equal(1f, Profile.GetBuffVal("bn_multiplier_food_buff"));
		Assert.Contains("bn_multiplier_food_buff", TimeMgr.Instance.timersCompletedWhileAway);

		// The debug skin, the one the date did not choose, is shown at once.
		VisualSkins other = SkinMgr.Instance.currentSkin == VisualSkins.Winter ? VisualSkins.Default : VisualSkins.Winter;
		GameObject art = Program.Make<SkinnedObject>("SkinArt", o => { o.skins = new bool[2]; o.skins[(int)other] = true; o.targets = new GameObject[0]; }).gameObject;
		Assert.False(art.activeSelf);
		SkinMgr.Instance.SetDebugSkin(other);
		Assert.True(art.activeSelf);
	}

	// Each scene type is gone to from the apartment and back (the pet kept fit to pass the care gates, with a
	// colour and an evolution due, and four songs in the library); it must show, active with its script, and no
	// exception may be logged on the way in or out. The persistent loading screen is loaded by the title.
	[Fact]
	public void EverySceneShowsWithItsScriptAndLogsNoException() {
		string music = Directory.CreateDirectory(Path.Combine(dataDir, "music")).FullName;
		for (int i = 0; i < 4; i++) File.WriteAllBytes(Path.Combine(music, "Band - Song" + i + ".mp3"), new byte[0]);
		Environment.SetEnvironmentVariable("MUSIC_DIR", music);
		Play();
		Beatnik pet = NewPet();
		pet.GetBuilder().SetColorPalette("ocean");
		pet.GetBrain().EnqueuePendingEvolution((BeatnikParts)6);
		Until(() => Shown("apartment"));
		Assert.Equal("loading_screen", LoadingScreen.Instance.GetComponent<Scene>().sceneType);
		DataArray scenes = DataMgr.Instance.GetFileArray("scenes").GetArrayWithTag("scenes");
		var failures = new List<string>();
		TextWriter stdout = Console.Out;
		for (int i = 1; i < scenes.GetNumNodes(); i++) {
			string type = scenes.GetArray(i).GetString(0);
			if (type == "loading_screen") continue;
			pet.GetBrain().ForceFull(null); pet.GetBrain().ForceClean(null); pet.GetBrain().ForceSuperHappy(null);
			UnityHost.Step(2);
			var log = new StringWriter();
			Console.SetOut(log);
			string why = "";
			try {
				SceneMgr.Instance.GoToScene(type);
				for (int f = 0; f < 300 && !Shown(type); f++) UnityHost.Step(1);
				if (!Shown(type)) why += " not shown (" + SceneMgr.Instance.currentSceneType + ")";
				else if (SceneMgr.Instance.GetCurrentScene().GetComponents<MonoBehaviour>().All(c => c is Scene || c is Focusable)) why += " no script";
				UnityHost.Step(1);
				SceneMgr.Instance.GoToScene("apartment");
				for (int f = 0; f < 300 && !Shown("apartment"); f++) UnityHost.Step(1);
				UnityHost.Step(2);
			} finally { Console.SetOut(stdout); }
			foreach (string line in log.ToString().Split('\n').Where(x => x.StartsWith("Exception"))) why += "\n    " + line;
			if (why != "") failures.Add(type + ":" + why);
		}
		Assert.True(failures.Count == 0, string.Join("\n", failures));
	}
}
