/*
 * Drives the arcade and minigame scenes through frames, taps and mouse input, then checks scores,
 * payouts, profile counters, dialogs and server requests. Each test first writes WAV click tracks
 * into a per-test music folder that MUSIC_DIR names. StartWithPet then boots the game, passes the
 * title and installs a current pet with its tutorials done, and Go moves to a scene. Until, Tap
 * and PaidResults step UnityHost frames until the state under test has been reached. The
 * constructor zeroes Minigame's static float fields, since those outlive one test in the same
 * process.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using ChartboostSDK;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The arcade and the minigames: the session framework, the results screen, Bounce, High Five Party, What's That
// Song, Hot Diggity and the rewarded video. Songs are click tracks written into the phone's library (MUSIC_DIR).
public class MinigameTests : GameTest {
	/// <summary>
	/// Lives under dataDir, so the base Dispose deletes it, and every song written into it, with
	/// the rest of that folder.
	/// </summary>
	readonly string music;

	/// <summary>
	/// Runs after GameTest's constructor, so dataDir is already chosen; the folder must exist
	/// before any Song call writes into it.
	/// </summary>
	public MinigameTests() {
		music = Directory.CreateDirectory(Path.Combine(dataDir, "music")).FullName;
		// MUSIC_DIR is process-wide, so Dispose clears it for whichever test runs next.
		Environment.SetEnvironmentVariable("MUSIC_DIR", music);
		// Minigame's earned totals are static: a new start of the program has them at zero.
		foreach (var f in typeof(Minigame).GetFields(BindingFlags.NonPublic | BindingFlags.Static))
			if (f.FieldType == typeof(float)) f.SetValue(null, 0f);
	}

	public override void Dispose() {
		// The base runs first, deleting dataDir recursively, and only then is MUSIC_DIR cleared.
		base.Dispose();
		Environment.SetEnvironmentVariable("MUSIC_DIR", null);
	}

	/// <summary>
	/// Looked up on every access, so it follows whichever scene is current at that moment,
	/// including one reloaded by a replay.
	/// </summary>
	static Minigame Game { get { return SceneMgr.Instance.GetCurrentScene().GetComponent<Minigame>(); } }
	static MinigameResultsUI Results { get { return Object.FindObjectOfType<MinigameResultsUI>(); } }
	/// <summary>
	/// Includes inactive dialogs and takes the last in hierarchy order; null when there is none,
	/// which J85 asserts after its second tap.
	/// </summary>
	static GenericDialogUI Dialog { get { return HUDMgr.Instance.dialogRoot.GetComponentsInChildren<GenericDialogUI>(true).LastOrDefault(); } }

	// A click track at 120 bpm, tagged in the library's index.txt.
	void Song(string title, string artist, int year, float seconds = 40f) {
		string file = title + ".wav";
		// At 8000 samples a second, a 40 s song gives n = 320000 mono samples, i.e. 640000 data
		// bytes.
		int rate = 8000, n = (int)(seconds * rate);
		using (var w = new BinaryWriter(File.Create(Path.Combine(music, file)))) {
			// RIFF header: the size 36 + n*2 counts the remaining 36 header bytes plus the sample
			// data.
			w.Write("RIFF".ToCharArray()); w.Write(36 + n * 2); w.Write("WAVEfmt ".ToCharArray());
			// fmt chunk: 16 bytes long, PCM format 1, one channel, the sample rate, a byte rate of
			// rate*2 and a block align of 2 for 16-bit mono, 16 bits a sample.
			w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(rate); w.Write(rate * 2); w.Write((short)2); w.Write((short)16);
			w.Write("data".ToCharArray()); w.Write(n * 2);
			// A click every 4000 samples, i.e. every 0.5 s at 8000 Hz, which is 120 bpm; each
			// click is 80 samples (10 ms) of a sine burst, with silence between.
			for (int i = 0; i < n; i++) w.Write((short)(i % 4000 < 80 ? Math.Sin(i * 0.8) * 20000 : 0));
		}
		// Tab-separated row: file, title, artist, an empty field, the genre Rock and the year;
		// rows are appended, so songs are listed in call order.
		File.AppendAllText(Path.Combine(music, "index.txt"), string.Join("\t", file, title, artist, "", "Rock", year) + "\n");
	}

	// From the start as a player: the title's Play button and the downloads; then a pet, as the creator would make
	// it, past its XP, care and minigame tutorials.
	void StartWithPet() {
		// Reuses a server the test has already started and configured, as J81 does to set up its
		// event.
		if (server == null) StartServer();
		Start();
		// Tap asserts that the Play button is active, so frames are run first to let the title
		// show it.
		UnityHost.Step(70);
		Tap("Title/UIRoot/PlayButton");
		// The explicit 900 matters because this class's own Until defaults to 600.
		Until(() => SceneMgr.Instance.currentSceneType != "title", 900);
		// Instantiated straight from the shared prefab, then registered in the save and made the
		// current pet.
		Beatnik pet = ((GameObject)Object.Instantiate(SharedResources.Instance.beatnikPrefab)).GetComponent<Beatnik>();
		BeatnikMgr.Instance.AddBeatnikToSaveData(pet);
		BeatnikMgr.Instance.SetCurrentBeatnik(pet);
		Profile.SetValue("xp_tutorial", false);
		TaskMgr.Instance.GetTask("first_meal").CompleteTask();
		TaskMgr.Instance.GetTask("first_minigame").CompleteTask();
		UnityHost.Step(2);
	}

	/// <summary>
	/// Hides GameTest.Until with a shorter default of 600 frames, so every unqualified Until in
	/// this class calls this one; the final assert makes a timeout fail the test.
	/// </summary>
	static void Until(Func<bool> done, int frames = 600) {
		for (int i = 0; i < frames && !done(); i++) UnityHost.Step(1);
		Assert.True(done());
	}

	static void Go(string scene) {
		SceneMgr.Instance.GoToScene(scene);
		// Allows only 30 frames for the switch; two more frames then run before the caller
		// inspects the scene.
		Until(() => SceneMgr.Instance.GetCurrentScene() && SceneMgr.Instance.GetCurrentScene().sceneType == scene, 30);
		UnityHost.Step(2);
	}

	static void Tap(string path) {
		GameObject go = UnityHost.FindPath(path);
		// Fails with the path in the message when nothing is found; one frame after the tap lets
		// it be handled.
		Assert.True(go != null, "no active object at " + path);
		UnityHost.Tap(go);
		UnityHost.Step(1);
	}

	// The results screen once it has paid out.
	static MinigameResultsUI PaidResults() {
		// The Unity bool test on Results covers both a missing and a destroyed screen, so
		// GetPayoutComplete is called only once the screen exists.
		Until(() => Results && Results.GetPayoutComplete());
		UnityHost.Step(150);
		return Results;
	}

	[Fact]
	public void J74_ALockedGameExplainsItsLockAndAnUnlockedOneLoads() {
		StartWithPet();
		Go("arcade");
		Assert.False(Object.FindObjectOfType<ArcadeUI>().buttonDragScrollView.enabled);

		Tap("HUDMgr/UIRoot/ArcadeUI/ScrollView/Grid/Bounce");
		// A fresh pet is below level 3, so tapping Bounce keeps the arcade scene and raises a
		// dialog instead of loading.
		Assert.Equal("arcade", SceneMgr.Instance.currentSceneType);
		Assert.Equal("Reach level 3 to play this game.", Dialog.descText.text);

		Tap("HUDMgr/UIRoot/ArcadeUI/ScrollView/Grid/HotDiggity");
		UnityHost.Step(5);
		// Hot Diggity's scene type is omg; five frames let it load and its session begin.
		Assert.Equal("omg", SceneMgr.Instance.currentSceneType);
		Assert.True(Game.InSession());
	}

	// Plays the library from its first song and waits for the beat clock to analyse it.
	static void PlayAndAnalyse() {
		// A LocalPlaylist of the whole library list, so playback starts with the first song
		// listed.
		MasterMusicPlayer.Instance.Play(new LocalPlaylist(LocalMusicPlayer.Instance.songList));
		// Beat analysis can take many frames, hence 900 rather than the class default.
		Until(() => BeatClock.Instance.HasBeatData(), 900);
	}

	// A finger on a platform, through the input filter: down on it, along its slide when it slides, and up.
	static void TouchPlatform(BouncePlatformData platform) {
		BounceSlidablePlatform slide = platform.GetAssignedPlatform() as BounceSlidablePlatform;
		// A sliding platform's axis gives the drag offset; a fixed platform gets zero, so the
		// finger goes down and up on one point.
		Vector3 along = slide ? new Vector3(slide.axis.x, slide.axis.y, 0f) : Vector3.zero;
		Input.mousePosition = Camera.main.WorldToScreenPoint(platform.position);
		// Press, move and release each get their own frame, so each is seen as a separate input
		// state.
		Input.SetMouseButton(0, true);
		UnityHost.Step(1);
		Input.mousePosition = Camera.main.WorldToScreenPoint(platform.position + along);
		UnityHost.Step(1);
		Input.SetMouseButton(0, false);
		UnityHost.Step(1);
	}

	[Fact]
	public void J77_BounceTurnsBeatsIntoPlatforms_OnTimeTapsScoreWithTheMultiplier_MissesEndTheRun() {
		Song("Clicks", "Band", 2001);
		StartWithPet();
		Go("bounce");
		PlayAndAnalyse();
		BounceMgr bounce = BounceMgr.Instance;
		Until(() => BouncePlayer.Instance.NextPlatform() != null);
		// Platform times after the first, in beats, must be whole or half beats: doubling them
		// gives a whole number to three decimals.
		double[] halfBeats = BounceLevel.Instance.mPlatforms.Skip(1).Select(p => 2.0 * BeatClock.Instance.GetBeatFromSecs(p.mTime)).ToArray();
		Assert.All(halfBeats, b => Assert.Equal(Math.Round(b), b, 3));

		for (int i = 0; i < 6; i++) {
			BouncePlatformData next = BouncePlayer.Instance.NextPlatform();
			// Each touch is made 30 ms before the platform's time, so it counts as on time.
			Until(() => BeatClock.Instance.GetSongTime() >= next.mTime - 0.03f);
			TouchPlatform(next);
		}
		// Six on-time taps give the score 5 × 100 + 2 × 100 = 700, the same 700 the results screen
		// later shows, with the multiplier at 2.
		Assert.Equal(5 * 100 + 2 * 100, bounce.score);
		Assert.Equal(2, bounce.Multiplier());
		Assert.Equal(4, Profile.GetValue("bounce_currency", 0));

		MinigameResultsUI results = PaidResults();
		// The test stops touching after six platforms, so the run goes on until three misses fail
		// it, and only then do the results appear.
		Assert.Equal(3, bounce.missesThisSession);
		Assert.True(bounce.HasFailed());
		Assert.Equal("700", results.scoreText[0].text);
	}

	// bounce.txt's typed lines: the second library song's row (Name#4, after the game's own two songs) and the platform under "Active Platforms" (a quoted path).
	[Fact]
	public void J77_TypedLinesPickTheSecondSongAndSwipeThePlatformOn_TheResultsShowTheScore() {
		// Three-second songs keep the run short; both are appended to index.txt in this order.
		Song("First", "Ana", 2001, 3f);
		Song("Second", "Ben", 2001, 3f);
		StartWithPet();
		// Every line of the example script must be accepted by Program.Command; the script itself
		// picks the song and plays the game to its results.
		foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "examples", "bounce.txt")))
			Assert.True(Program.Command(line));
		Assert.Equal("Second", MasterMusicPlayer.Instance.GetCurrentSong().GetTitle());
		Assert.Equal("50", Results.scoreText[0].text);
	}

	[Fact]
	public void J78_HighFiveHandsComeOnBeatsFourToSevenOfEachBar_AFullRoundRaisesStreakAndPay_AMissResetsIt() {
		// A 60 s track leaves time for two scored rounds and then a missed one.
		Song("Clicks", "Band", 2001, 60f);
		StartWithPet();
		Go("highfiveparty");
		PlayAndAnalyse();
		HighFiveParty party = HighFiveParty.Instance;
		// last is the beat of the previous round's final hand; -1 lets the first round accept any
		// hand.
		int coins = InventoryMgr.Instance.GetCurrency(), last = -1;
		for (int round = 1; round <= 2; round++) {
			// Waits until four hands lie after last, then checks that they fall on four
			// consecutive beats.
			Until(() => party.targets.Count(h => h.GetBeat() > last) == 4, 900);
			HighFivePartyTarget[] hands = party.targets.Where(h => h.GetBeat() > last).OrderBy(h => h.GetBeat()).ToArray();
			Assert.Equal(Enumerable.Range(hands[0].GetBeat(), 4), hands.Select(h => h.GetBeat()));
			foreach (HighFivePartyTarget hand in hands) {
				// Each hand is tapped once it is less than 50 ms away.
				Until(() => hand.secondsToMe < 0.05f);
				UnityHost.Tap(hand.gameObject);
			}
			last = hands[3].GetBeat();
			// A round is judged once the clock is 0.2 beats past its last hand; the recent score
			// counts full rounds, 1 and then 2.
			Until(() => BeatClock.Instance.elapsedBeats > last + 0.2f);
			UnityHost.Step(1);
			Assert.Equal(round, Profile.GetValue("highfiveparty_recent_score", 0));
		}
		// The coin total is compared with its value from before the first round; the per-game
		// counter expects 2 + 4.
		Assert.Equal(coins + 8, InventoryMgr.Instance.GetCurrency());
		Assert.Equal(2 + 4, Profile.GetValue("highfiveparty_currency", 0));
		Assert.True(Profile.GetValue("played_highfiveparty", false));

		// With no more taps a hand is missed and the recent score drops back to 0, while the high
		// score keeps 2.
		Until(() => Profile.GetValue("highfiveparty_recent_score", 0) == 0, 900);
		Assert.True(party.targets.Any(h => h.missed));
		Assert.Equal(2, Minigame.GetHighScore("highfiveparty"));
	}

	[Fact]
	public void J79_WhatsThatSongAsksAboutLibraryClips_ARightAnswerPays_ThreeWrongEndTheSession() {
		Song("Alpha", "Ann", 1991, 12f);
		Song("Beta", "Bob", 1992, 12f);
		var log = new StringWriter();
		TextWriter stdout = Console.Out;
		// Console output is captured from before the start, so the beat clock's log line can be
		// checked; stdout is restored once the results show.
		Console.SetOut(log);
		StartWithPet();
		Go("whatthatsong");
		WhatThatSongButton[] buttons = SceneMgr.Instance.GetCurrentScene().GetComponent<WhatThatSong>().buttons;
		for (int question = 0; question < 4; question++) {
			Until(() => MasterMusicPlayer.Instance.GetPlaybackState() == PlaybackState.kPlaying);
			string playing = MasterMusicPlayer.Instance.GetCurrentSong().GetTitle();
			// The four answers are the two library songs plus the game's two downloaded songs,
			// with the button order ignored.
			Assert.Equal(new[] { "Alpha", "Beta", "First Steps", "Lullaby" }, buttons.Select(b => b.text.text).OrderBy(t => t));
			// Question 0 taps the playing title; the other three tap a button whose text differs
			// from it, giving three wrong answers.
			UnityHost.Tap(buttons.First(b => (b.text.text == playing) == (question == 0)).gameObject);
			UnityHost.Step(30);
			if (question == 0) {
				Assert.Equal(2, Profile.GetValue("whatthatsong_currency", 0));
				// The one right answer pays 2 currency and a recent score above 1000.
				Assert.True(Profile.GetValue("whatthatsong_recent_score", 0) > 1000);
			}
		}
		Until(() => Results);
		Console.SetOut(stdout);
		Assert.False(Game.InSession());
		// The beat analysis's line names no song file.
		Assert.Contains("BeatClock: ", log.ToString());
		Assert.DoesNotContain(".wav", log.ToString());
	}

	// Hot Diggity: the pet eats what it falls onto; a dash past a bird dodges it; a bird hit ends the run.
	static void Eat(int points) {
		DK_SceneManager dk = DK_SceneManager.Instance;
		// Spawns a hot dog on the player each frame until the score has risen by points; the frame
		// step sits in the loop's increment, after each spawn. Eat(3) from 0 loops until the score
		// reaches 3; Eat(0) spawns nothing.
		for (int target = dk.scoreManager.currentScore + points; dk.scoreManager.currentScore < target; UnityHost.Step(1))
			dk.obstacleSpawner.hotDogPool.SpawnAtPosition(dk.player.transform.position, null);
	}

	static void Crash() {
		DK_SceneManager dk = DK_SceneManager.Instance;
		// A bird spawned on the player; after one frame the run has ended, as J81 checks right
		// after.
		dk.obstacleSpawner.birdPool.SpawnAtPosition(dk.player.transform.position, null);
		UnityHost.Step(1);
	}

	[Fact]
	public void J75_ASessionEarnsScorePassiveXPAndCareCountsTheDaysPlaysAndAsksBeforeQuitting() {
		StartWithPet();
		Go("omg");
		// Happiness is read before the session and compared after the payout.
		float happiness = PetcareMgr.Instance.GetHappiness();
		Eat(3);
		UnityHost.Step(60);

		SceneMgr.Instance.GoToScene("city");
		UnityHost.Step(2);
		// Leaving mid-session keeps the scene and asks Quit?; the left button answers no, so the
		// session goes on and no results appear.
		Assert.Equal("omg", SceneMgr.Instance.currentSceneType);
		Assert.Equal("Quit?", Dialog.titleText.text);
		UnityHost.Tap(Dialog.leftButton);
		UnityHost.Step(2);
		Assert.True(Game.InSession());
		Assert.Null(Results);

		SceneMgr.Instance.GoToScene("city");
		UnityHost.Step(2);
		// The right button answers yes, which ends the session and brings up the results.
		UnityHost.Tap(Dialog.rightButton);
		MinigameResultsUI results = PaidResults();
		int score = DK_SceneManager.Instance.scoreManager.currentScore;
		Assert.Equal(score.ToString(), results.scoreText[0].text);
		Assert.Equal(score, Minigame.GetHighScore("hotdiggity"));
		Assert.NotEqual("+0", results.xpText[0].text);
		Assert.True(PetcareMgr.Instance.GetHappiness() > happiness);
		// The day's play count for this game is 1 after this first paid run.
		Assert.Equal(1, Profile.GetValue("hotdiggity_limit_plays", 0));

		results.Exit();
		UnityHost.Step(5);
		Assert.Equal("city", SceneMgr.Instance.currentSceneType);

		// After a replay, which reloads the game's scene, Back still asks before leaving.
		Go("omg");
		Crash();
		// Reset on the results screen starts a replay; Until waits for the new session before Back
		// is tried.
		PaidResults().Reset();
		Until(() => Game.InSession());
		HUDMgr.Instance.GoBack();
		UnityHost.Step(2);
		Assert.Equal("Quit?", Dialog.titleText.text);
	}

	[Fact]
	public void J76_ResultsPayCurrencyAndXPOnce_NoXPOnceTheDaysPlaysAreUsedUpButForAVideo() {
		StartWithPet();
		// Coins and XP within the current level are read first; every later check is a difference
		// from them.
		int coins = InventoryMgr.Instance.GetCurrency(), xp = XPMgr.Instance.GetCurrentBeatnikXPThisLevel();
		Go("omg");
		Eat(4);
		// A second bird in the same run pays nothing more.
		Crash();
		// Four hot dogs and then two birds: the payout must be +4 coins and at least 2 XP.
		Crash();
		MinigameResultsUI results = PaidResults();
		Assert.Equal(coins + 4, InventoryMgr.Instance.GetCurrency());
		int xpPaid = XPMgr.Instance.GetCurrentBeatnikXPThisLevel() - xp;
		Assert.True(xpPaid >= 2);
		results.Exit();
		// After exiting, 150 frames back in the arcade must leave both totals unchanged, so the
		// results pay only once.
		UnityHost.Step(150);
		Assert.Equal("arcade", SceneMgr.Instance.currentSceneType);
		Assert.Equal(coins + 4, InventoryMgr.Instance.GetCurrency());
		Assert.Equal(xp + xpPaid, XPMgr.Instance.GetCurrentBeatnikXPThisLevel());

		// With the day's plays set to 5, the next run still pays its 2 coins but no XP, and offers
		// the ad button.
		Profile.SetValue("hotdiggity_limit_plays", 5);
		Go("omg");
		Eat(2);
		Crash();
		results = PaidResults();
		Assert.Equal(coins + 6, InventoryMgr.Instance.GetCurrency());
		Assert.Equal(xp + xpPaid, XPMgr.Instance.GetCurrentBeatnikXPThisLevel());
		Assert.True(results.adButton.activeSelf);

		// Watching the video raises XP above the total from before.
		UnityHost.Tap(results.adButton);
		UnityHost.Step(150);
		Assert.True(XPMgr.Instance.GetCurrentBeatnikXPThisLevel() > xp + xpPaid);
	}

	[Fact]
	public void J81_HotDiggityEatsDodgesAndCrashes_PayIsCappedAtMaxPayout_TheScoreGoesToTheEventBoard() {
		StartServer();
		server.RemoveEvent(1);
		// The server is set up before the game starts: event 1 removed and a leaderboard_rush
		// event 9 for hotdiggity added. StartWithPet then reuses this server.
		server.AddEvent(new GameServer.Event { Id = 9, Type = "leaderboard_rush", Minigame = "hotdiggity" });
		StartWithPet();
		Go("omg");
		DK_SceneManager dk = DK_SceneManager.Instance;
		// After 51 hot dogs, the results show +50, the same maximum ComputeBeatnickels gives for
		// 1000 in J82.
		Eat(51);
		int eaten = dk.scoreManager.currentScore;

		// A two-frame press makes the dash; a bird placed at (-1.8, -3) is passed, scoring one
		// point and leaving the player at (1.8, -3).
		Input.SetMouseButton(0, true);
		UnityHost.Step(2);
		Input.SetMouseButton(0, false);
		dk.obstacleSpawner.birdPool.SpawnAtPosition(new Vector3(-1.8f, -3f, 0f), null);
		UnityHost.Step(10);
		Assert.Equal(eaten + 1, dk.scoreManager.currentScore);
		Assert.Equal(new Vector3(1.8f, -3f, 0f), dk.player.transform.position);

		Crash();
		Assert.False(dk.obstacleSpawner.gameRunning);
		Assert.True(Profile.GetValue("played_omg", false));
		MinigameResultsUI results = PaidResults();
		Assert.Equal("+50", results.currencyText[0].text);
		Assert.Equal(eaten + 1, Minigame.GetHighScore("hotdiggity"));
		Assert.True(results.eventBlinger.activeSelf);
		// The final score, eaten + 1, must be sent in a request to event 9's score path.
		Assert.Contains(server.Requests, r => r.Path.EndsWith("/events/9/score/") && r.Body.Contains((eaten + 1).ToString()));
	}

	[Fact]
	public void J81_AHotDogOfTheCoursePassedUneatenEndsTheRound() {
		StartWithPet();
		Go("omg");
		// A fixed seed makes the course repeat from run to run; with no input, a hot dog passes
		// uneaten and the round ends.
		UnityEngine.Random.Seed(1);
		Until(() => !DK_SceneManager.Instance.obstacleSpawner.gameRunning);
		Assert.Equal("You missed a hot dog!", UnityHost.FindPath("Omg/Instruction").GetComponent<TextMesh>().text);
	}

	[Fact]
	public void J82_OMGPaysCoinsInTiersUpToMaxPayout() {
		StartWithPet();
		Go("omg");
		MinigameOMG omg = SceneMgr.Instance.GetCurrentScene().GetComponent<MinigameOMG>();
		// Tiers: 25 points pay 3 + 5 + 5 = 13, 1000 points are capped at 50, and 2 points pay
		// nothing.
		Assert.Equal(3 + 5 + 5, omg.ComputeBeatnickels(25));
		Assert.Equal(50, omg.ComputeBeatnickels(1000));
		Assert.Equal(0, omg.ComputeBeatnickels(2));
	}

	[Fact]
	public void J85_TheVideoButtonPlaysAVideoThatPaysPremiumCurrency_WithNoAdItDoesNothing() {
		StartWithPet();
		Go("arcade");
		int premium = InventoryMgr.Instance.GetPremiumCurrency();
		Tap("Arcade/VideoButton");
		Assert.Equal("Watch a video for 1 Beatbux?", Dialog.descText.text);
		// No rewarded video is set after the prompt; the first video still pays 1 premium
		// currency, and the second tap must show no dialog at all.
		Chartboost.TestNoRewardedVideo(CBLocation.Default);
		UnityHost.Tap(Dialog.centerButton);
		UnityHost.Step(150);
		Assert.Equal(premium + 1, InventoryMgr.Instance.GetPremiumCurrency());

		Tap("Arcade/VideoButton");
		UnityHost.Step(5);
		Assert.Null(Dialog);
	}
}
