/*
 * Exercises the game's startup and data paths through its singletons: an A/B server config patch,
 * typed command lines, scene switches, text tokens and profanity, countdown timers over a pause,
 * date-chosen skins, the intro and credits flows, and dialogs. Most tests start the game through
 * the GameTest helpers, then advance frames with UnityHost.Step or poll with Until before
 * asserting on the managers' state. The skin test copies the resources into dataDir before
 * rewriting them, so the Resources folder beside the build is left unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The start-and-data jobs: data tables, text, scene navigation, the clock, skins, credits, dialogs.
public class CoreTests : GameTest {

	[Fact]
	public void J4_ServerConfigPatchIsAppliedForThePlayersGroupAndKeptForTheNextStart() {
		StartWithSave();
		DataArray global = DataMgr.Instance.GetFileArray("global");
		int original = global.GetTaggedInt("net_timeout");
		// The patch is stored on the device and applied only after Restart, so the group drawn at
		// startup decides the value: group "a" gives 111 and group "b" gives 222.
		string config = "(ab_test pricing a b) (ab_group a (global (net_timeout 111))) (ab_group b (global (net_timeout 222)))";
		SaveData.Instance.GetDeviceData().SetConfigModification(config);
		Restart();
		UnityHost.Step(2);

		var groups = new List<string>(DataMgr.Instance.GetAbGroups().Values);
		DataMgr.Instance.ApplyCachedModification(groups);

		// The patch names a single test, so exactly one group is expected.
		Assert.Single(groups);
		Assert.Equal(groups[0] == "a" ? 111 : 222, DataMgr.Instance.GetFileArray("global").GetTaggedInt("net_timeout"));
		// Either patched value differs from the shipped default, which shows the patch replaced
		// it.
		Assert.NotEqual(original, DataMgr.Instance.GetFileArray("global").GetTaggedInt("net_timeout"));
		// The closing parenthesis is missing, so this malformed patch is expected to be rejected.
		Assert.False(DataMgr.Instance.ModifyDataFile("(global (net_timeout 5)", groups));
	}

	[Fact]
	public void ABadNumberInATypedLineIsAnUnknownCommandAndTheLinesAfterItRun() {
		int frame = Time.frameCount;
		// A bad number does not stop the command stream: the call still returns true, and later
		// lines still run.
		Assert.True(Program.Command("frames 3x"));
		Assert.True(Program.Command("move 1 2x"));
		Assert.True(Program.Command("frames 2"));
		// Only "frames 2" advances time, so a run starting at frame 10 ends at frame 12.
		Assert.Equal(frame + 2, Time.frameCount);
	}

	[Fact]
	public void SceneAsTheFirstTypedLineGoesThereAndATypeTheScenesDataLacksIsAnUnknownCommand() {
		Start();
		Assert.True(Program.Command("scene arcade"));
		Until(() => SceneMgr.Instance.currentSceneType == "arcade");
		// A scene type that is absent from the scenes data leaves the current scene in place.
		Assert.True(Program.Command("scene nowhere"));
		Assert.Equal("arcade", SceneMgr.Instance.currentSceneType);
	}

	[Fact]
	public void J5_TokensAreLookedUpWithThePetsNameAndAProfaneNameIsCaught() {
		StartWithSave();
		// The caller fills the positional placeholders %0 and %1 here; the text manager does not.
		string toast = TextDataMgr.Instance.GetString("toast_new_song").Replace("%0", "Song").Replace("%1", "Band");
		// With no current pet, @name stays literal; once Ziggy is the current pet, the name is put
		// in its place.
		Assert.Equal("This is my place now. I am @name.", TextDataMgr.Instance.GetProcessedString("just_moved_in_grumpy"));
		Beatnik pet = BeatnikMgr.Instance.CreateNewBeatnik();
		BeatnikMgr.Instance.AddBeatnikToSaveData(pet);
		BeatnikMgr.Instance.SetCurrentBeatnik(pet);
		pet.GetBrain().SetName("Ziggy");

		Assert.Equal("Now playing: Song by Band", toast);
		Assert.Equal("This is my place now. I am Ziggy.", TextDataMgr.Instance.GetProcessedString("just_moved_in_grumpy"));
		// Spaces, dashes and digit look-alikes are expected not to hide a profane word.
		Assert.True(TextDataMgr.Instance.IsStringProfane("D a-r n1t"));
		Assert.False(TextDataMgr.Instance.IsStringProfane("Ziggy"));
		// An unknown token falls back to its own key.
		Assert.Equal("no_such_token", TextDataMgr.Instance.GetString("no_such_token"));
	}

	[Fact]
	public void J6_ScenesSwitchGoBackAndCanBeCancelled() {
		StartWithSave();
		Assert.Equal("title", SceneMgr.Instance.currentSceneType);

		SceneMgr.Instance.GoToScene("credits");
		UnityHost.Step(2);
		Assert.Equal("credits", SceneMgr.Instance.currentSceneType);
		Assert.True(SceneMgr.Instance.GetCurrentScene().gameObject.activeSelf);

		// The test expects last_scene to land on city, not on credits or title.
		SceneMgr.Instance.GoToScene("last_scene");
		UnityHost.Step(2);
		Assert.Equal("city", SceneMgr.Instance.currentSceneType);

		// The handler cancels only lab, so switches to other scenes still go through.
		SceneMgr.Instance.OnSceneAboutToSwitch += (sender, args) => { if (args.GetScene() == "lab") args.Cancel(); };
		SceneMgr.Instance.GoToScene("lab");
		UnityHost.Step(2);
		Assert.Equal("city", SceneMgr.Instance.currentSceneType);
	}

	[Fact]
	public void J7_TimeAwayTicksACountdownTimerToCompletion() {
		StartWithSave();
		UnityHost.Step(1);
		var completed = new List<string>();
		TimeMgr.Instance.OnCountdownTimerComplete += (sender, timer) => completed.Add(timer);
		Profile.SetCountdownTimer("short", 1f);
		Profile.SetCountdownTimer("long", 600f);

		// Pausing and then resuming through application messages stands in for time away. The 1300
		// ms sleep is longer than the 1-second timer but only dents the 600-second one, which ends
		// near 598.7.
		UnityHost.SendApplicationMessage("OnApplicationPause", true);
		System.Threading.Thread.Sleep(1300);
		UnityHost.SendApplicationMessage("OnApplicationPause", false);

		// The short timer fires exactly once, when the game resumes.
		Assert.Equal(new[] { "short" }, completed);
		Assert.Contains("short", TimeMgr.Instance.timersCompletedWhileAway);
		Assert.InRange(Profile.GetCountdownTimer("long"), 590.0, 599.0);
	}

	[Fact]
	public void J8_TheSkinIsTheOneWhoseDatesHoldToday() {
		DateTime today = DateTime.Now;
		string resources = Path.Combine(dataDir, "resources");
		CopyResources(resources);
		string skins = Path.Combine(resources, "Data", "skins.dta");
		// Skin 1 gets a date range from today to today, and the assertion expects that range to
		// select Winter.
		File.WriteAllText(skins, string.Format("(dates (1 ({0} {1}) ({0} {1})))", today.Month, today.Day));
		UnityHost.ResourcesFolder = resources;
		Start();
		Assert.Equal(VisualSkins.Winter, SkinMgr.Instance.currentSkin);

		// Reset clears the host so that the second Start reads the rewritten skins file.
		UnityHost.Reset();
		// December steps back to November and any other month steps forward one, so days 1 to 28
		// of the chosen month never include today.
		DateTime other = today.Month < 12 ? today.AddMonths(1) : today.AddMonths(-1);
		File.WriteAllText(skins, string.Format("(dates (1 ({0} 1) ({0} 28)))", other.Month));
		UnityHost.ResourcesFolder = resources;
		Start();
		Assert.Equal(VisualSkins.Default, SkinMgr.Instance.currentSkin);
	}

	/// <summary>
	/// Mirrors the build's Resources tree under a new folder, creating subdirectories as needed.
	/// </summary>
	static void CopyResources(string to) {
		string from = Path.Combine(AppContext.BaseDirectory, "Resources");
		foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories)) {
			string target = Path.Combine(to, Path.GetRelativePath(from, file));
			Directory.CreateDirectory(Path.GetDirectoryName(target));
			File.Copy(file, target);
		}
	}

	[Fact]
	public void J9_TheIntroPlaysToItsEndThenIsMarkedWatchedAndGoesToTheCreator() {
		StartServer();
		Start();
		// The play button appears only after the title has loaded, so the tap waits for it.
		Until(() => UnityHost.FindPath("Title/UIRoot/PlayButton") != null);
		UnityHost.Tap(UnityHost.FindPath("Title/UIRoot/PlayButton"));
		Until(() => SceneMgr.Instance.currentSceneType == "intro");
		// The flag is still unset while the intro plays; the test expects it to be written only
		// when the intro ends.
		Assert.False(Profile.GetValue("intro_watched", false));

		Until(() => SceneMgr.Instance.currentSceneType == "beatnik_creator");
		Assert.True(Profile.GetValue("intro_watched", false));
	}

	[Fact]
	public void J10_CreditsScrollOutOfViewThenAreMarkedWatchedAndGoBack() {
		StartWithSave();
		SceneMgr.Instance.GoToScene("credits");
		UnityHost.Step(2);
		Credits credits = UnityEngine.Object.FindObjectOfType<Credits>();
		Assert.Contains("Credits", credits.creditsText.text);

		// 600 frames give the text time to scroll out. After that, the credits are expected to be
		// marked watched and to return to city.
		UnityHost.Step(600);

		Assert.True(Profile.GetValue("watched_the_credits", false));
		Assert.Equal("city", SceneMgr.Instance.currentSceneType);
	}

	[Fact]
	public void J11_ADialogsButtonRunsItsCallbackAndCloses_TheBackKeyClosesTheTopDialog() {
		StartWithSave();
		bool confirmed = false, closed = false;
		GenericDialogUI dialog = HUDMgr.Instance.CreateGenericDialog(HUDMgr.Instance.GetPositiveDialogPrefab(true)).GetComponent<GenericDialogUI>();
		dialog.ConfigureCenterButton(true, "OK", () => confirmed = true);
		UnityHost.Step(1);

		// The centre button runs its callback and then destroys the dialog.
		UnityHost.Tap(dialog.centerButton);
		UnityHost.Step(1);
		Assert.True(confirmed);
		// Unity's overloaded equality makes a destroyed component compare equal to null.
		Assert.True(dialog == null);

		GenericDialogUI second = HUDMgr.Instance.CreateGenericDialog(HUDMgr.Instance.GetNegativeDialogPrefab()).GetComponent<GenericDialogUI>();
		second.SetCloseCallback(() => closed = true);
		UnityHost.Step(1);
		// The back key closes the topmost dialog and runs its close callback.
		UnityHost.Back();
		UnityHost.Step(1);
		Assert.True(closed);
		Assert.True(second == null);
	}
}
