/*
 * Checks the pet's progression by calling its managers directly and reading HUD, popup and scene
 * objects. StartWithPet skips the title and the creator: it builds a cheery, sunny pet at a chosen
 * level and received-rewards level and turns the XP tutorial off. Tests then add XP, award rewards
 * from data, change scenes and step frames. Conditions, Flips and Award parse the task system's
 * data strings, so one test can cover each condition kind and another each reward kind. Some tests
 * Restart and reload the save to see what persists, and the event tests change the test server's
 * events before asking for an update.
 */
using Prime31;
using System.Linq;
using UnityEngine;
using Xunit;

// XP and levels, the level-up popup and level map, evolution, tasks, timed events and notifications.
public class ProgressTests : GameTest {
	XPMgr XP { get { return XPMgr.Instance; } }

	// Starts as Program does, does what the title does once the save is picked, and gives the player a pet past
	// its XP tutorial, as the creator would, at a level with the rewards up to another received (as saved).
	void StartWithPet(int level = 1, int received = 0) {
		Start();
		UnityHost.Step(2);
		// The order here is data finalized, persistent scenes loaded, then the local save read,
		// and only after that is a pet made.
		DataMgr.Instance.FinalizeData();
		SceneMgr.Instance.LoadPersistentScenes();
		SaveData.Instance.LoadLocalSave();
		Beatnik pet = BeatnikMgr.Instance.CreateNewBeatnik();
		pet.GetBuilder().SetColorPalette("sunny");
		pet.GetBrain().SetPersonality("cheery");
		// The pet goes into the save data before its brain gets the level and the received-rewards
		// level.
		BeatnikMgr.Instance.AddBeatnikToSaveData(pet);
		pet.GetBrain().SetLevel(level);
		pet.GetBrain().SetReceivedRewardsLevel(received);
		BeatnikMgr.Instance.SetCurrentBeatnik(pet);
		// Marks the XP tutorial as done. J57 turns it back on to see the welcome task.
		Profile.SetValue("xp_tutorial", false);
		UnityHost.Step(2);
	}

	static void Tap(string path) {
		GameObject go = UnityHost.FindPath(path);
		Assert.True(go != null, "no active object at " + path);
		UnityHost.Tap(go);
		// Unlike PetTests' Tap, this one steps two frames after the tap.
		UnityHost.Step(2);
	}

	/// <summary>
	/// Returns the first loaded object of type T, or null when there is none.
	/// </summary>
	static T Find<T>() where T : Object { return Object.FindObjectOfType<T>(); }

	[Fact]
	public void J48_XPPastTwoThresholdsGivesTwoLevelUpsInOneCallAndTheirRewardsInOrder() {
		StartWithPet();
		int levelUps = 0;
		XP.OnLevelUp += (s, e) => levelUps++;

		// 320 XP from level 1 crosses two thresholds in one call and leaves 20 at level 3, so
		// levels 1 and 2 take 300 between them.
		XP.AddXPToCurrentBeatnik(320);
		Assert.Equal(2, levelUps);
		Assert.Equal(3, XP.GetCurrentBeatnikLevel());
		Assert.Equal(20, XP.GetCurrentBeatnikXPThisLevel());

		// The meter fills through level 2, then claims it: its popup shows and its coins are paid, not yet level 3's.
		int coins = InventoryMgr.Instance.GetCurrency();
		// After 150 frames the level 2 popup is up, with its 50 coins paid and no premium currency
		// yet.
		UnityHost.Step(150);
		Assert.Equal("2", Find<LevelUpUI>().levelLabel.text);
		Assert.Equal(coins + 50, InventoryMgr.Instance.GetCurrency());
		Assert.Equal(0, InventoryMgr.Instance.GetPremiumCurrency());

		// Closing that popup brings level 3's popup: 5 premium currency, and the received level
		// becomes 3.
		Tap("HUDMgr/DialogRoot/LevelUpPopup/CloseButton");
		UnityHost.Step(150);
		Assert.Equal("3", Find<LevelUpUI>().levelLabel.text);
		Assert.Equal(5, InventoryMgr.Instance.GetPremiumCurrency());
		Assert.Equal(3, XP.GetCurrentBeatnikReceivedRewardsLevel());
	}

	[Fact]
	public void J50_TheMeterShowsTheLevelAndBuff_RedeemRewardsClaimsEveryLevelNotYetRedeemed_ATapOpensTheMap() {
		StartWithPet(4, 1);
		XPMeterUI meter = HUDMgr.Instance.xpMeter.GetComponent<XPMeterUI>();

		// At level 4 with rewards received up to 1, redeeming raises the received level to 4 in
		// one call. That gives 150 coins, 5 premium currency and a pending arms evolution.
		meter.RedeemRewards();
		Assert.Equal(4, XP.GetCurrentBeatnikReceivedRewardsLevel());
		Assert.Equal(150, InventoryMgr.Instance.GetCurrency());
		Assert.Equal(5, InventoryMgr.Instance.GetPremiumCurrency());
		Assert.Equal(BeatnikParts.kArms, EvolutionMgr.Instance.GetActiveBeatnikPendingEvolution());

		// A buff of 90 seconds. Two frames later the label reads 1m 29s and the multiplier 2x.
		Profile.SetCountdownTimer("xp_buff_timer", 90f);
		UnityHost.Step(2);
		Assert.Equal("4", meter.levelLabel.text);
		Assert.Equal("2x", meter.buffMultiplierLabel.text);
		Assert.Equal("1m 29s", meter.buffTimeLabel.text);

		Tap("HUDMgr/XPMeter/LevelMapButton");
		UnityHost.Step(5);
		Assert.Equal("level_map", SceneMgr.Instance.currentSceneType);
	}

	[Fact]
	public void J51_TheLevelUpPopupShowsEachVisibleRewardAndDucksTheMusicUntilClosed() {
		StartWithPet(3, 2);
		AudioMgr.Instance.bgmSource.volume = 1f;

		// At level 3 with 2 received, the next reward is level 3's: +5 with the premium icon, plus
		// an XP x2 music buff.
		XP.ReceiveNextUnredeemedReward();
		UnityHost.Step(2);
		LevelUpUI popup = Find<LevelUpUI>();
		Assert.Equal("+5", popup.elementRoot.GetComponentInChildren<LevelUpUICurrencyReward>().countLabel.text);
		Assert.True(popup.elementRoot.GetComponentInChildren<LevelUpUICurrencyReward>().premiumCurrencyIcon.activeSelf);
		Assert.Equal("XP x2", popup.elementRoot.GetComponentInChildren<LevelUpUIMusicBuffReward>().buffLabel.text);
		// The music is lowered to 0.4 while the popup is open and goes back to 1 once it is
		// closed.
		Assert.Equal(0.4f, AudioMgr.Instance.bgmSource.volume, 3);
		Assert.True(XP.IsPopupActive());

		Tap("HUDMgr/DialogRoot/LevelUpPopup/CloseButton");
		// Written as popup == null so that Unity's null check for destroyed objects applies.
		Assert.True(popup == null);
		Assert.False(XP.IsPopupActive());
		Assert.Equal(1f, AudioMgr.Instance.bgmSource.volume, 3);
	}

	[Fact]
	public void J52_TheLevelMapLaysOutEveryLevelWithItsVisibleRewardsAndPathsUpToTheCurrentLevel() {
		StartWithPet(3, 3);
		SceneMgr.Instance.GoToScene("level_map");
		UnityHost.Step(5);

		LevelMap map = Find<LevelMap>();
		LevelMapLevelIcon[] levels = map.GetComponentsInChildren<LevelMapLevelIcon>();
		// At level 3 of the five levels, three icons are active. There are twelve reward icons and
		// two path clones, and the camera sits at x 8.
		Assert.Equal(5, levels.Length);
		Assert.Equal(new[] { true, true, true, false, false }, levels.Select(l => l.activeIcon.activeSelf));
		Assert.Equal(12, map.GetComponentsInChildren<LevelMapRewardIcon>().Length);
		Assert.Equal(2, map.transform.Cast<Transform>().Count(c => c.name.EndsWith("Path(Clone)")));
		Assert.Equal(8f, map.GetComponent<Scene>().sceneCam.transform.position.x);
	}

	[Fact]
	public void J49_EachOutOfAppSongAddsBuffTimeAndWhileItRunsXPIsMultiplied() {
		StartWithPet();
		Song song = new Song("Song", "Band", "Album", "rock", 180f, 2000);
		SongCreditor.Instance.CreditWithSong(song, SongSource.kOutOfAppLocal);
		SongCreditor.Instance.CreditWithSong(song, SongSource.kOutOfAppLocal);
		SongCreditor.Instance.CreditWithSong(song, SongSource.kInAppLocal);
		// Two out-of-app plays of a 180 s song add 360 s of buff. The in-app play adds none.
		Assert.Equal(360.0, Profile.GetCountdownTimer("xp_buff_timer"), 0);

		XP.AddXPToCurrentBeatnik(10);
		// During the buff, 10 XP lands as 15. After 361 s the buff has ended, and 10 more XP gives
		// 25.
		Assert.Equal(15, XP.GetCurrentBeatnikXPThisLevel());

		TimeMgr.Instance.CheatTimeAdvance(361f);
		XP.AddXPToCurrentBeatnik(10);
		Assert.Equal(25, XP.GetCurrentBeatnikXPThisLevel());
	}

	[Fact]
	public void J57_ATaskActivatesWhenItsConditionHoldsCompletesWithItsObjectivesPaysItsRewardsAndIsKept() {
		StartWithPet();
		// With the XP tutorial back on, welcome is active and chores is hidden. Opening the level
		// map then completes welcome.
		Profile.SetValue("xp_tutorial", true);
		Assert.Equal(TaskState.kActivated, TaskMgr.Instance.GetTaskState("welcome"));
		Assert.Equal(TaskState.kHidden, TaskMgr.Instance.GetTaskState("chores"));

		Tap("HUDMgr/XPMeter/LevelMapButton");
		UnityHost.Step(5);
		Assert.Equal(TaskState.kCompleted, TaskMgr.Instance.GetTaskState("welcome"));

		Tap("HUDMgr/TaskListButton");
		Tap("HUDMgr/TaskList/Table/welcome/collect");
		// Collecting welcome leaves it redeemed, ends the tutorial, reaches level 2, activates
		// chores and pays 10 coins.
		UnityHost.Step(60);
		Assert.Equal(TaskState.kRedeemed, TaskMgr.Instance.GetTaskState("welcome"));
		Assert.False(XP.IsInTutorial());
		Assert.Equal(2, XP.GetCurrentBeatnikLevel());
		Assert.Equal(TaskState.kActivated, TaskMgr.Instance.GetTaskState("chores"));
		Assert.Equal(10, InventoryMgr.Instance.GetCurrency());

		// The game is restarted and the save loaded without going through the title. The task
		// states and the level come back from the save.
		Restart();
		UnityHost.Step(2);
		DataMgr.Instance.FinalizeData();
		SaveData.Instance.LoadLocalSave();
		UnityHost.Step(2);
		Assert.Equal(TaskState.kRedeemed, TaskMgr.Instance.GetTaskState("welcome"));
		Assert.Equal(TaskState.kActivated, TaskMgr.Instance.GetTaskState("chores"));
		Assert.Equal(2, XP.GetCurrentBeatnikLevel());
	}

	[Fact]
	public void J60_TheTaskListShowsTheObjectivesAndASkipCostsPremiumCurrencyOrOffersTheStore() {
		StartWithPet();
		XP.AddXPToCurrentBeatnik(100);
		Tap("HUDMgr/TaskListButton");
		TaskListUITask row = UnityHost.FindPath("HUDMgr/TaskList/Table/chores").GetComponent<TaskListUITask>();
		Assert.Equal("Chores", row.nameLabel.text);
		// The row shows the first objective's progress, 10 of 100.
		Assert.Equal("Earn 100 Beatnickels (10/100)", row.GetObjectiveRows()[0].GetComponent<UILabel>().text);

		// With no premium currency, the skip opens a choice dialog and the objective stays active.
		Tap("HUDMgr/TaskList/Table/chores/skip");
		Assert.NotNull(UnityHost.FindPath("HUDMgr/DialogRoot/PositiveChoiceDialog"));
		Assert.Equal(TaskState.kActivated, TaskMgr.Instance.GetTask("chores").GetObjective("earn_coins").GetState());

		InventoryMgr.Instance.AddPremiumCurrency(2);
		// With 2 premium currency, the skip spends both. It completes earn_coins, activates
		// visit_lab, shows 100/100 and hides the skip button.
		Tap("HUDMgr/TaskList/Table/chores/skip");
		Assert.Equal(0, InventoryMgr.Instance.GetPremiumCurrency());
		Assert.Equal(TaskState.kCompleted, TaskMgr.Instance.GetTask("chores").GetObjective("earn_coins").GetState());
		Assert.Equal(TaskState.kActivated, TaskMgr.Instance.GetTask("chores").GetObjective("visit_lab").GetState());
		Assert.Equal("Earn 100 Beatnickels (100/100)", row.GetObjectiveRows()[0].GetComponent<UILabel>().text);
		Assert.False(row.skipButton.activeSelf);
	}

	[Fact]
	public void J61_AnObjectivesTutorialArrowPointsAtItsTargetUntilTheObjectiveIsDone() {
		StartWithPet();
		UnityHost.Step(2);
		TutorialArrow arrow = HUDMgr.Instance.uiTutorialArrowRoot.GetComponentInChildren<TutorialArrow>();
		GameObject target = UnityHost.FindPath("HUDMgr/XPMeter/LevelMapButton");
		Assert.Equal(target.transform, arrow.GetTarget());
		// The arrow's first child is shown only while the target is active, and this is checked
		// again on each frame.
		Assert.True(arrow.transform.GetChild(0).gameObject.activeSelf);

		target.SetActive(false);
		UnityHost.Step(1);
		Assert.False(arrow.transform.GetChild(0).gameObject.activeSelf);
		target.SetActive(true);
		UnityHost.Step(1);
		Assert.True(arrow.transform.GetChild(0).gameObject.activeSelf);

		Tap("HUDMgr/XPMeter/LevelMapButton");
		UnityHost.Step(5);
		// Once the objective is done the arrow is destroyed, which Unity's == null reports.
		Assert.True(arrow == null);
	}

	[Fact]
	public void J53_TheLabShowsTheLockoutWithTooFewCoinsAndWithEnoughPaysOnceAndOpensTheEvolutionRoom() {
		StartWithPet(2, 1);
		// Receiving level 2's rewards gives 50 coins, ten short of the 60 the evolution costs.
		XP.ReceiveRewards(2);
		Assert.Equal(50, InventoryMgr.Instance.GetCurrency());
		SceneMgr.Instance.GoToScene("lab");
		UnityHost.Step(5);
		EvolutionRequirements req = Find<EvolutionRequirements>();
		Assert.Equal("60", req.costLabel.text);
		Assert.True(req.levelCheck.activeSelf && req.costUncheck.activeSelf);

		Tap("HUDMgr/UIRoot/EvolutionRequirements/EvolveButton");
		// With too few coins, a dialog with this title opens and the scene stays lab.
		Assert.Equal("Not enough Beatnickels", Find<GenericDialogUI>().titleText.text);
		Assert.Equal("lab", SceneMgr.Instance.currentSceneType);

		// Adding 10 coins makes 60, and the cost check turns on. Evolving then spends all 60,
		// leaving 0, and opens the evolution room.
		InventoryMgr.Instance.AddCurrency(10, false);
		Assert.True(req.costCheck.activeSelf);
		Tap("HUDMgr/UIRoot/EvolutionRequirements/EvolveButton");
		UnityHost.Step(5);
		Assert.Equal(0, InventoryMgr.Instance.GetCurrency());
		Assert.True(EvolutionMgr.Instance.GetActiveBeatnikHasPaidForEvolution());
		Assert.Equal("evolution_room", SceneMgr.Instance.currentSceneType);
	}

	// Past its last evolution, a pet's lab shows FullyEvolved and nothing of a next evolution to pay for.
	[Fact]
	public void J53_AFullyEvolvedPetsLabShowsFullyEvolvedAndNoEvolveButton() {
		StartWithPet(2, 2);
		// The scene change goes through Program.Command as a text command.
		Program.Command("scene lab");
		UnityHost.Step(5);
		Assert.NotNull(UnityHost.FindPath("HUDMgr/UIRoot/EvolutionRequirements/FullyEvolved"));
		Assert.Null(UnityHost.FindPath("HUDMgr/UIRoot/EvolutionRequirements/EvolveButton"));
		Assert.Null(UnityHost.FindPath("HUDMgr/UIRoot/EvolutionRequirements/LevelCheck"));
	}

	[Fact]
	public void J56_AnEvolutionIsEnqueuedCompletedAndUndoneWithItsPaidFlagAndTheLabMarker() {
		StartWithPet();
		EvolutionMgr evo = EvolutionMgr.Instance;
		var evolved = new System.Collections.Generic.List<BeatnikParts>();
		evo.OnEvolvedNewPart += (s, a) => evolved.Add(a.part);

		// Enqueuing and paying leave arms pending and turn the lab marker on.
		evo.EnqueueActiveBeatnikEvolution(BeatnikParts.kArms);
		evo.SetActiveBeatnikHasPaid();
		Assert.Equal(BeatnikParts.kArms, evo.GetActiveBeatnikPendingEvolution());
		Assert.True(CityNewBlinger.IsBlingerOn(CityNewBlinger.BlingerType.kLab));

		// Completing the evolution raises OnEvolvedNewPart once, clears the paid flag, leaves
		// kNumBodyParts as the pending value and turns the marker off.
		evo.CompleteActiveBeatnikEvolution(BeatnikParts.kArms);
		Assert.Equal(new[] { BeatnikParts.kArms }, evolved);
		Assert.True(evo.HasCurrentBeatnikEvolvedPart(BeatnikParts.kArms));
		Assert.False(evo.GetActiveBeatnikHasPaidForEvolution());
		Assert.Equal(BeatnikParts.kNumBodyParts, evo.GetActiveBeatnikPendingEvolution());
		Assert.False(CityNewBlinger.IsBlingerOn(CityNewBlinger.BlingerType.kLab));

		// Undo brings back both the pending arms and the paid flag. Skipping arms costs 2.
		evo.UndoEvolution(BeatnikParts.kArms);
		Assert.False(evo.HasCurrentBeatnikEvolvedPart(BeatnikParts.kArms));
		Assert.True(evo.GetActiveBeatnikHasPaidForEvolution());
		Assert.Equal(BeatnikParts.kArms, evo.GetActiveBeatnikPendingEvolution());
		Assert.Equal(2, evo.GetTotalSkipCostForPart(BeatnikParts.kArms));
	}

	[Fact]
	public void J54_TheMachinesFirstRunIsFreeThenAConfirmGivesThePartAndARetryCostsPremiumCurrency() {
		StartWithPet(4, 4);
		// The evolution is enqueued and paid for before the room is entered.
		EvolutionMgr.Instance.EnqueueActiveBeatnikEvolution(BeatnikParts.kArms);
		EvolutionMgr.Instance.SetActiveBeatnikHasPaid();
		SceneMgr.Instance.GoToScene("evolution_room");
		UnityHost.Step(5);
		EvolutionMachine machine = Find<EvolutionMachine>();

		// The trial: a lane launches the spark; where it ends is only shown, and the popups lead to the evolve button.
		UnityHost.Tap(machine.rows[0].button.gameObject);
		UnityHost.Step(60);
		Assert.True(Profile.GetValue("test_spark_arrived", false));
		Assert.True(machine.sparkFinishRow.tile.selected.activeSelf);
		// Touch is called up to six times, stopping as soon as the evolve button is active.
		for (int i = 0; i < 6 && !machine.evolveButton.gameObject.activeSelf; i++) Touch();
		Assert.True(machine.evolveButton.gameObject.activeSelf);

		// The real run: the evolve button opens the lanes; the spark's lane gives the part, to confirm or retry.
		UnityHost.Tap(machine.evolveButton.gameObject);
		UnityHost.Step(2);
		UnityHost.Tap(machine.rows[1].button.gameObject);
		UnityHost.Step(60);
		Assert.True(machine.retryButton.activeSelf && machine.finishButton.activeSelf);

		// Reopened after a restart while the part awaits its confirm, the retry shows its real cost.
		Restart();
		LoadSave();
		SceneMgr.Instance.GoToScene("evolution_room");
		UnityHost.Step(5);
		machine = Find<EvolutionMachine>();
		Assert.True(machine.retryButton.activeSelf);
		Assert.Equal("2", machine.retryCostLabel.text);

		// The first retry, with no premium currency, opens a dialog that is then closed. With 3
		// premium currency the retry costs 2, leaves 1 and shows the evolve button again.
		Tap("EvolutionRoom/RetryButton");
		Tap("HUDMgr/DialogRoot/PositiveChoiceDialog/CloseButton");
		InventoryMgr.Instance.AddPremiumCurrency(3);
		Tap("EvolutionRoom/RetryButton");
		Assert.Equal(1, InventoryMgr.Instance.GetPremiumCurrency());
		Assert.True(machine.evolveButton.gameObject.activeSelf);

		UnityHost.Tap(machine.evolveButton.gameObject);
		UnityHost.Step(2);
		UnityHost.Tap(machine.rows[2].button.gameObject);
		UnityHost.Step(60);
		// The part under the spark's finish row is read before Finish. Finish then makes it the
		// raw arms part and moves on to the spotlight.
		string part = machine.sparkFinishRow.tile.partName;
		Tap("EvolutionRoom/FinishButton");
		UnityHost.Step(5);
		Assert.True(EvolutionMgr.Instance.HasCurrentBeatnikEvolvedPart(BeatnikParts.kArms));
		Assert.Equal(part, BeatnikMgr.Instance.currentBeatnik.GetBuilder().GetRawPart(BeatnikParts.kArms));
		Assert.Equal("evolution_spotlight", SceneMgr.Instance.currentSceneType);
	}

	[Fact]
	public void J55_TheSpotlightPlaysThePartsAnimationShowsTheNewPartAndAfterThePetsLineGoesBackToTheLab() {
		StartWithPet(4, 4);
		Beatnik pet = BeatnikMgr.Instance.currentBeatnik;
		pet.GetBuilder().SetPart(BeatnikParts.kArms, "arms_short");
		// The spotlight reads these two static fields, so they are set before the scene is
		// entered.
		EvolutionSpotlight.partType = BeatnikParts.kArms;
		EvolutionSpotlight.oldPart = string.Empty;
		SceneMgr.Instance.GoToScene("evolution_spotlight");
		UnityHost.Step(5);
		EvolutionSpotlight spotlight = Find<EvolutionSpotlight>();
		Assert.True(spotlight.animator.GetCurrentAnimatorStateInfo(0).IsName("arm_evolution"));
		// The arms part is hidden at first and shows 12 frames later. After 17 more frames the
		// pet's line is tapped open, typed out over 120 frames and closed.
		Assert.Equal(string.Empty, pet.GetBuilder().GetPart(BeatnikParts.kArms));

		UnityHost.Step(12);
		Assert.Equal("arms_short", pet.GetBuilder().GetPart(BeatnikParts.kArms));
		UnityHost.Step(17);
		Tap("HUDMgr/ConversationBubble");
		UnityHost.Step(120);
		Tap("HUDMgr/ConversationBubble");
		UnityHost.Step(10);
		Assert.True(Profile.GetValue("evolution_reaction_seen", false));
		Assert.Equal("lab", SceneMgr.Instance.currentSceneType);
	}

	[Fact]
	public void J63_ServerEventsBecomeEventTasks_ABeatenScoreCompletesOne_OnesTheServerDropsFail() {
		StartServer();
		// Three server events: a leaderboard rush with id 7 and two beat_high_score events with
		// ids 8 and 9. Each becomes a task named "event_" followed by its id.
		server.AddEvent(new GameServer.Event { Id = 7, Type = "leaderboard_rush", Minigame = "bounce", RewardValue = 100, ToRank = 10 });
		server.AddEvent(new GameServer.Event { Id = 8, Type = "beat_high_score", Minigame = "bounce", RewardType = "bb", RewardValue = 3 });
		server.AddEvent(new GameServer.Event { Id = 9, Type = "beat_high_score", Minigame = "hotdiggity", RewardType = "xp" });
		StartWithPet();
		TaskMgr.Instance.GetTask("welcome").CompleteTask();
		TaskMgr.Instance.GetTask("welcome").RedeemTask(false, Vector3.zero);
		// With a saved high score of 500, a score of 400 leaves event_8 active and 501 completes
		// it.
		Profile.SetValue("bounce_high_score", 500);
		TimedEventMgr.Instance.RequestEventUpdate();
		UnityHost.Step(30);
		Assert.Equal(TaskState.kActivated, TaskMgr.Instance.GetTaskState("event_7"));
		Assert.Equal(TaskState.kActivated, TaskMgr.Instance.GetTaskState("event_8"));

		TimedEventMgr.Instance.SetMinigameScore("bounce", 400);
		Assert.Equal(TaskState.kActivated, TaskMgr.Instance.GetTaskState("event_8"));
		TimedEventMgr.Instance.SetMinigameScore("bounce", 501);
		Assert.Equal(TaskState.kCompleted, TaskMgr.Instance.GetTaskState("event_8"));

		// Both dropped events fail. Event 7 also leaves the profile's timed events, while event 9
		// stays there marked finished.
		server.RemoveEvent(7);
		server.RemoveEvent(9);
		TimedEventMgr.Instance.RequestEventUpdate();
		UnityHost.Step(30);
		Assert.Equal(TaskState.kFailed, TaskMgr.Instance.GetTaskState("event_7"));
		Assert.False(Profile.GetTimedEvents().ContainsKey(7));
		Assert.Equal(TaskState.kFailed, TaskMgr.Instance.GetTaskState("event_9"));
		Assert.Equal(TimedEventStatus.kFinished, Profile.GetTimedEvents()[9].GetStatus());
	}

	[Fact]
	public void J63_TheServersOwnEventBeganBeforeTheStart_ARestartKeepsItsProgress_AHotDiggityScoreMeetsItForItsReward() {
		StartServer();
		StartWithPet();
		TaskMgr.Instance.GetTask("welcome").CompleteTask();
		TaskMgr.Instance.GetTask("welcome").RedeemTask(false, Vector3.zero);
		// event_1 comes from the server without being added. Going to the omg scene completes its
		// objective "a".
		Until(() => TaskMgr.Instance.tasks.ContainsKey("event_1"));
		SceneMgr.Instance.GoToScene("omg");
		Until(() => TaskMgr.Instance.GetTask("event_1").GetObjective("a").GetState() == TaskState.kCompleted);

		Restart();
		// Hooked before LoadSave so the first update after the restart is caught.
		bool fetched = false;
		TimedEventMgr.Instance.OnEventsUpdated += (s, e) => fetched = true;
		LoadSave();
		Until(() => fetched);
		UnityHost.Step(2);
		Assert.Equal(TaskState.kCompleted, TaskMgr.Instance.GetTask("event_1").GetObjective("a").GetState());
		// A hotdiggity score of 1 completes event_1. Redeeming it then pays 100 coins.
		LeaderboardMgr.Instance.SetScore("hotdiggity", 1);
		Assert.Equal(TaskState.kCompleted, TaskMgr.Instance.GetTaskState("event_1"));
		int coins = InventoryMgr.Instance.GetCurrency();
		TaskMgr.Instance.GetTask("event_1").RedeemTask(false, Vector3.zero);
		Assert.Equal(coins + 100, InventoryMgr.Instance.GetCurrency());
	}

	[Fact]
	public void J67_OnPauseTheRemindersAreScheduledWithNoThreeWithinADayAndOnResumeCancelled() {
		StartWithPet();
		BeatnikBrain brain = BeatnikMgr.Instance.currentBeatnik.GetBrain();
		brain.SetHappiness(0f);
		brain.SetFullness(0f);
		brain.SetCleanliness(0f);
		EvolutionMgr.Instance.EnqueueActiveBeatnikEvolution(BeatnikParts.kArms);
		XP.AddXPToCurrentBeatnik(95);
		// The buff timer is 3 × 86400 + 600 = 259800 s. Take away the 10 min lead and its notice
		// falls at 259200 s.
		Profile.SetCountdownTimer("xp_buff_timer", 3 * 86400 + 600);

		// Level-up soon; evolve and the music buff's end in 3 days (buff_notification_lead_time 10 min before it),
		// so the 3-day absence notice would be a third within a day and is dropped; the 7-day one stays.
		UnityHost.SendApplicationMessage("OnApplicationPause", true);
		var scheduled = EtceteraAndroid.TestScheduledNotifications.OrderBy(n => n.secondsFromNow).ToArray();
		// Sorted by delay, the request codes are 7, 3, 2, 1, due at 180 s, 259200 s, 259200 s and
		// 604800 s (seven days).
		Assert.Equal(new[] { 7, 3, 2, 1 }, scheduled.Select(n => n.requestCode));
		Assert.Equal(new long[] { 180, 259200, 259200, 604800 }, scheduled.Select(n => n.secondsFromNow));
		Assert.Equal("Almost there", scheduled[0].title);

		UnityHost.SendApplicationMessage("OnApplicationPause", false);
		// Resuming cancels everything that was scheduled.
		Assert.Empty(EtceteraAndroid.TestScheduledNotifications);
	}

	[Fact]
	public void J57_AGroupPicksATaskWhenItsTimerEndsAndAgainAfterItsResetTime_ThreeUncollectedTasksBringTheReminder() {
		StartWithPet();
		// Task toasts come with the first meal; the daily group starts with the welcome task's rewards.
		TaskMgr.Instance.GetTask("first_meal").CompleteTask();
		Award("task_group daily 0");
		UnityHost.Step(2);
		Task poke = TaskMgr.Instance.GetTask("daily_poke");
		Assert.Equal(TaskState.kActivated, poke.GetTaskState());

		// Three pokes complete daily_poke. Redeeming it starts a 24 h group reset of 86400 s, and
		// one second past that the task is active again.
		Profile.ModifyValue("poke_count", 3);
		Assert.Equal(TaskState.kCompleted, poke.GetTaskState());
		poke.RedeemTask(false, Vector3.zero);
		Assert.Equal(24 * 3600.0, Profile.GetCountdownTimer("groupreset_daily"), 0);
		TimeMgr.Instance.CheatTimeAdvance(24 * 3600 + 1);
		Assert.Equal(TaskState.kActivated, poke.GetTaskState());

		Profile.ModifyValue("poke_count", 3);
		TaskMgr.Instance.GetTask("welcome").CompleteTask();
		Assert.Equal(TaskState.kHidden, TaskMgr.Instance.GetTaskState("redeem_tasks_reminder"));
		TaskMgr.Instance.GetTask("chores").ActivateTask();
		TaskMgr.Instance.GetTask("chores").CompleteTask();
		// Poke, welcome and chores now make three completed tasks not yet collected, which raises
		// the reminder. Redeeming one of them hides it again.
		Assert.Equal(TaskState.kActivated, TaskMgr.Instance.GetTaskState("redeem_tasks_reminder"));
		poke.RedeemTask(false, Vector3.zero);
		Assert.Equal(TaskState.kHidden, TaskMgr.Instance.GetTaskState("redeem_tasks_reminder"));
	}

	// Conditions from their data, owned by the task "chores"; each is false until the act and true after it.
	static TaskCondition[] Conditions(params string[] dtas) {
		return dtas.Select(d => {
			// Each string is wrapped in parentheses before parsing; for example, "level 2" becomes
			// "(level 2)".
			TaskCondition c = TaskCondition.ConditionFromDta(new DataArray("(" + d + ")"));
			c.SetTask(TaskMgr.Instance.GetTask("chores"));
			return c;
		}).ToArray();
	}

	static void Flips(System.Action act, params string[] dtas) {
		TaskCondition[] conditions = Conditions(dtas);
		// The data string is the assertion message, so a failure names the condition.
		for (int i = 0; i < dtas.Length; i++) Assert.False(conditions[i].IsSatisfied(), dtas[i]);
		act();
		for (int i = 0; i < dtas.Length; i++) Assert.True(conditions[i].IsSatisfied(), dtas[i]);
	}

	[Fact]
	public void J58_EachConditionKindHoldsOnlyOnceWhatItWatchesIsSo() {
		StartWithPet();
		// and and or take their nested conditions in parentheses.
		Flips(() => Profile.SetValue("a", true), "profile_bool a", "and (true) (profile_bool a)", "or (false) (profile_bool a)");
		// A trailing 0 asks for the bool to be false.
		Flips(() => Profile.SetValue("a", false), "profile_bool a 0");
		Flips(() => Profile.SetValue("n", 3), "profile_int n 3");
		Flips(() => Profile.SetValue("n", 1), "profile_int_leq n 2");
		Flips(() => Profile.SetValue("f", 1.5f), "profile_float f 1.5");
		Flips(() => Profile.SetValue("s", "jazz"), "profile_string s jazz");
		// 100 XP reaches level 2, which also activates chores.
		Flips(() => XP.AddXPToCurrentBeatnik(100), "level 2", "task_activated chores");
		Flips(() => XP.ReceiveNextUnredeemedReward(), "level_rewarded 2");
		Flips(() => TaskMgr.Instance.GetTask("welcome").CompleteTask(), "task_complete welcome", "task_completed welcome");
		Flips(() => TaskMgr.Instance.GetTask("welcome").RedeemTask(false, Vector3.zero), "task_redeemed welcome");
		Flips(() => TaskMgr.Instance.GetTask("chores").GetObjective("earn_coins").CompleteObjective(),
			"objective_complete earn_coins", "objective_completed chores earn_coins");
		Flips(() => { SceneMgr.Instance.GoToScene("level_map"); UnityHost.Step(5); }, "location level_map");
		Flips(() => UnlockMgr.Instance.Unlock("scene_bounce"), "is_unlocked scene_bounce");
		Flips(() => {
			EvolutionMgr.Instance.EnqueueActiveBeatnikEvolution(BeatnikParts.kArms);
			EvolutionMgr.Instance.CompleteActiveBeatnikEvolution(BeatnikParts.kArms);
		}, "has_evolved 6");
		Profile.SetCountdownTimer("t", 10f);
		// Timer t is set to 10 s, and moving time 11 s forward makes it true.
		Flips(() => TimeMgr.Instance.CheatTimeAdvance(11f), "timer t");
		TaskCondition poked = Conditions("event poked")[0];
		Flips(() => EventMgr.Instance.ReportGameEvent("poked"), "event poked");
		UnityHost.Step(1);
		// "event" holds only in the frame of the report; one step later it is false again.
		Assert.False(poked.IsSatisfied());
		Flips(() => InventoryMgr.Instance.AddRecipe("pancake"), "owns_recipe pancake");
		Flips(() => { InventoryMgr.Instance.ModifyNumIngredients("egg", 2); InventoryMgr.Instance.ModifyNumFood("apple", 1); },
			"ingredient_count egg 2", "food_count apple 3");
		BeatnikBrain brain = BeatnikMgr.Instance.currentBeatnik.GetBrain();
		brain.SetHappiness(1f);
		brain.SetFullness(1f);
		brain.SetCleanliness(1f);
		Flips(() => { brain.SetHappiness(0.2f); brain.SetFullness(0.2f); brain.SetCleanliness(0.2f); },
			"happiness_less 0.5", "fullness_less 0.5", "cleanliness_less 0.5");
		Flips(() => TimedEventMgr.Instance.GetTimedEvent(5).Succeeded(), "timed_event 5");
		Flips(() => {
			Profile.SetValue("bounce_limit_day_idx", TimeMgr.Instance.GetCurrentDayIndex());
			Profile.SetValue("bounce_limit_plays", 5);
		}, "minigame_completed_all_attempts_today bounce");
		Assert.False(Conditions("minigame_not_attempted_today bounce")[0].IsSatisfied());
		Assert.False(Conditions("minigame_has_attempts_remaining_today bounce")[0].IsSatisfied());
		// The catalogue's: true while an unlocked piece is not owned, false once all are.
		TaskCondition[] shop = Conditions("has_available_furniture_of_type_in_store seating", "has_unpurchased_unlocked_furniture");
		UnityHost.Step(1);
		Assert.All(shop, c => Assert.True(c.IsSatisfied()));
		// Once the sofa and the poster are owned, both catalogue conditions turn false.
		InventoryMgr.Instance.AcquireFurniture("seating", "sofa");
		InventoryMgr.Instance.AcquireFurniture("wall", "poster");
		UnityHost.Step(1);
		Assert.All(shop, c => Assert.False(c.IsSatisfied()));
		Assert.False(Conditions("false")[0].IsSatisfied());
		// An unknown kind parses to null.
		Assert.Null(TaskCondition.ConditionFromDta(new DataArray("(no_such_condition)")));
	}

	static void Award(params string[] dtas) {
		// Each string is wrapped, parsed and awarded at once, in the order given.
		foreach (string d in dtas) TaskReward.RewardFromDta(new DataArray("(" + d + ")")).Award();
	}

	[Fact]
	public void J59_EachRewardKindGivesWhatItNames() {
		StartWithPet();
		Beatnik pet = BeatnikMgr.Instance.currentBeatnik;
		// Currency, XP, level.
		Award("bn 5", "bx 2", "xp 30", "tutorial_xp 20");
		Assert.Equal(5, InventoryMgr.Instance.GetCurrency());
		Assert.Equal(2, InventoryMgr.Instance.GetPremiumCurrency());
		Assert.Equal(50, XP.GetCurrentBeatnikXPThisLevel());
		Award("level_up");
		Assert.Equal(2, XP.GetCurrentBeatnikLevel());
		// set_level jumps to 4, "evolve 7" queues legs, and beatnik_float writes to the pet's
		// private data.
		Award("set_level 4", "evolve 7", "beatnik_float appetite 1.5");
		Assert.Equal(4, XP.GetCurrentBeatnikLevel());
		Assert.Equal(BeatnikParts.kLegs, EvolutionMgr.Instance.GetActiveBeatnikPendingEvolution());
		Assert.Equal(1.5f, pet.GetPrivateData().GetValue("appetite", 0f));

		// Profile values, timers, buffs and watchers.
		Award("profile_bool b", "profile_int i 3", "profile_float f 0.5", "profile_string s jazz", "timer t 2", "buff xp_food_buff 2 30");
		Assert.True(Profile.GetValue("b", false));
		Assert.Equal(3, Profile.GetValue("i", 0));
		Assert.Equal(0.5f, Profile.GetValue("f", 0f));
		Assert.Equal("jazz", Profile.GetValue("s", ""));
		// The timer count is in hours: 2 gives 7200 s.
		Assert.Equal(7200.0, Profile.GetCountdownTimer("t"), 0);
		Assert.Equal(2f, Profile.GetBuffVal("xp_food_buff"));
		// Cancelling the buff brings its remaining time to 0.
		Award("cancel_buff xp_food_buff");
		Assert.Equal(0f, Profile.GetBuffTime("xp_food_buff"));
		Award("add_watcher int_diff i i_gained");
		Profile.ModifyValue("i", 2);
		// The watcher copies i's increase into i_gained, so +2 gives 2. Once the watcher is
		// removed, i_gained reads 0 after the next +2.
		Assert.Equal(2, Profile.GetValue("i_gained", 0));
		Award("remove_watcher int_diff i i_gained");
		Profile.ModifyValue("i", 2);
		Assert.Equal(0, Profile.GetValue("i_gained", 0));

		// Unlocks.
		Award("unlock timed_events", "lock scene_city", "unlock_building coffee_shop", "unlock_furniture sofa");
		Assert.True(UnlockMgr.Instance.GetData("timed_events").GetUnlocked());
		Assert.False(UnlockMgr.Instance.GetData("scene_city").GetUnlocked());
		// unlock_building stores its unlock under the name "building_coffee_shop".
		Assert.True(UnlockMgr.Instance.GetData("building_coffee_shop").GetUnlocked());
		Assert.True(CityNewBlinger.IsBlingerOn(CityNewBlinger.BlingerType.kFurniture));

		// The pet's meters (once past the care tutorial, which the first meal's task ends) and lines.
		TaskMgr.Instance.GetTask("first_meal").CompleteTask();
		Award("happiness_set 0.9", "fullness_set 0.9", "cleanliness_set 0.9");
		Assert.Equal(0.9f, pet.GetBrain().GetHappiness(), 3);
		Assert.Equal(0.9f, pet.GetBrain().GetCleanliness(), 3);
		// A line queued with 50 is pending, and cancel_line drops it again.
		Award("line evolved_arms 50");
		Assert.True(pet.conversation.HasSomethingToSay());
		Award("cancel_line evolved_arms");
		Assert.False(pet.conversation.HasSomethingToSay());

		// Tasks and groups.
		Award("activate_task daily_poke", "reset_task chores 1", "task_group daily 2");
		Assert.Equal(TaskState.kActivated, TaskMgr.Instance.GetTaskState("daily_poke"));
		// reset_task and task_group also count in hours: 1 gives 3600 s and 2 gives 7200 s.
		Assert.Equal(3600.0, Profile.GetCountdownTimer("taskreset_chores"), 0);
		Assert.Equal(7200.0, Profile.GetCountdownTimer("groupreset_daily"), 0);

		// Services: achievement, game event, genre listens, popups and dialogs.
		bool fired = false;
		// The handler sets fired when a "poked" event arrives.
		EventMgr.Instance.OnEvent += e => fired |= e == "poked";
		Award("achievement high_score", "event poked", "genre_listens rock 3", "popup evo_test_done", "rate_us", "store_popup 0");
		Assert.Contains("high_score", Profile.GetPendingAchievements());
		Assert.True(fired);
		Assert.Equal(3, GenreListenCounter.Instance.GetGenreListens("rock"));
		Assert.NotNull(Find<PopupText>());
		Assert.NotNull(UnityHost.FindPath("HUDMgr/DialogRoot/RateUsDialog"));
		Assert.NotNull(UnityHost.FindPath("HUDMgr/DialogRoot/VisitStoreDialog"));
		// An unknown reward kind parses to null, as an unknown condition does.
		Assert.Null(TaskReward.RewardFromDta(new DataArray("(no_such_reward)")));
	}
}
