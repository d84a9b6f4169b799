using System.Linq;
using UnityEngine;
using Xunit;

// The mine and its collections, and the uScript graphs: the Wheel of Stuff and the city props.
public class MineTests : GameTest {
	static InventoryMgr Inventory { get { return InventoryMgr.Instance; } }

	// From the start as a player: the title's Play button, a pet (as the creator adds it), then the scene.
	void StartAt(string scene) {
		StartServer();
		Start();
		// Tap fails at once if the Play button is not yet active, so the title gets 70 frames to
		// come up first.
		UnityHost.Step(70);
		Tap("Title/UIRoot/PlayButton");
		Until(() => SceneMgr.Instance.GetCurrentSceneType() != "title");
		// The pet is created, added to the save and then made current, in that order, before any
		// scene that reads the current pet is entered.
		Beatnik pet = BeatnikMgr.Instance.CreateNewBeatnik();
		BeatnikMgr.Instance.AddBeatnikToSaveData(pet);
		BeatnikMgr.Instance.SetCurrentBeatnik(pet);
		Go(scene);
	}

	/// <summary>
	/// A scene that refuses or delays the switch beyond 10 frames fails the assert here, not later
	/// in the test.
	/// </summary>
	static void Go(string scene) {
		SceneMgr.Instance.GoToScene(scene);
		UnityHost.Step(10);
		Assert.Equal(scene, SceneMgr.Instance.GetCurrentSceneType());
	}

	/// <summary>
	/// FindPath yields null for an object that is missing or inactive, which the assert turns into
	/// a failure naming the path; the single frame after the tap lets its handlers run.
	/// </summary>
	static void Tap(string path) {
		GameObject go = UnityHost.FindPath(path);
		Assert.True(go != null, "no active object at " + path);
		UnityHost.Tap(go);
		UnityHost.Step(1);
	}

	/// <summary>
	/// Builds the reward from its data text and grants it through the same path a task's reward
	/// takes.
	/// </summary>
	static void Award(string reward) { TaskReward.RewardFromDta(new DataArray(reward)).Award(); }

	[Fact]
	public void J35_APokePaysCoinsOncePerCooldownAndThePremiumRollPaysPremiumCurrency() {
		StartAt("city");
		int coins = Inventory.GetCurrency(), premium = Inventory.GetPremiumCurrency();
		// With 0 the hydrant's poke pays coins and with 100 the mailbox's pays premium currency,
		// as the asserts below expect.
		Prop("Hydrant").beatbuck_frequency = 0;
		Prop("Mailbox").beatbuck_frequency = 100;
		Tap("City/Props/Hydrant");
		UnityHost.Step(60);
		Assert.Equal(coins + 3, Inventory.GetCurrency());
		Assert.Equal(3, Profile.GetValue("city_poke_currency", 0));
		// A second poke inside the cooldown pays nothing, so the balance stays at coins + 3.
		Tap("City/Props/Hydrant");
		UnityHost.Step(60);
		Assert.Equal(coins + 3, Inventory.GetCurrency());

		Tap("City/Props/Mailbox");
		UnityHost.Step(60);
		Assert.True(Inventory.GetPremiumCurrency() > premium);
		Assert.Equal(coins + 3, Inventory.GetCurrency());

		// After 1800 frames the cooldown is over and the next poke pays 3 again: coins + 3 + 3 =
		// coins + 6.
		UnityHost.Step(1800);
		Tap("City/Props/Hydrant");
		UnityHost.Step(60);
		Assert.Equal(coins + 6, Inventory.GetCurrency());
	}

	/// <summary>
	/// Returns the graph's exposed variables, so a value set here is the one the tap runs with.
	/// </summary>
	static city_pokablescenery Prop(string name) {
		return UnityHost.FindPath("City/Props/" + name).GetComponent<city_pokablescenery_Component>().ExposedVariables;
	}

	[Fact]
	public void J80_HittingTheMarkedTargetsWinsARoundAndAWrongHitEndsTheSession() {
		StartAt("wheelofstuff");
		// The round needs 270 frames before it marks its targets and shows the count.
		UnityHost.Step(270);
		Assert.Equal("3 to hit", TargetsLeft());
		// Targets are picked by their flag rather than by position, because FindObjectsOfType
		// gives no fixed order.
		WoS_target_Component[] targets = Items().Where(i => i.is_targeted).ToArray();
		Tap("MinigameWheelOfStuff/wheel/" + targets[0].name);
		Assert.False(targets[0].marker.activeSelf);
		Tap("MinigameWheelOfStuff/wheel/" + targets[1].name);
		Assert.Equal("1 to hit", TargetsLeft());
		Tap("MinigameWheelOfStuff/wheel/" + targets[2].name);
		// After the third hit the round is won; another 270 frames start the next round with three
		// targets again.
		Assert.Equal("Get ready", TargetsLeft());
		UnityHost.Step(270);
		Assert.Equal("3 to hit", TargetsLeft());
		Assert.False(Profile.GetValue("played_wheelofstuff", false));

		// One wrong hit ends the session, sets the played flag, and the results dialog appears 70
		// frames later.
		Tap("MinigameWheelOfStuff/wheel/" + Items().First(i => !i.is_targeted).name);
		Assert.True(Profile.GetValue("played_wheelofstuff", false));
		UnityHost.Step(70);
		Assert.NotNull(UnityHost.FindPath("HUDMgr/DialogRoot/MinigameResults"));
	}

	static WoS_target_Component[] Items() { return Object.FindObjectsOfType<WoS_target_Component>(); }

	static string TargetsLeft() { return UnityHost.FindPath("MinigameWheelOfStuff/TargetsLeft").GetComponent<TextMesh>().text; }

	[Fact]
	public void J83_TheDaysFreeRunMinesTheTappedRockUntilTimeIsUpAndTheOreIsPaidAtTheEntrance() {
		StartAt("mine_entrance");
		int wealth = Wealth();
		Tap("MineEntrance/EnterButton");
		UnityHost.Step(10);
		Assert.Equal("mine", SceneMgr.Instance.GetCurrentSceneType());
		// Entering the mine uses up the day's free run.
		Assert.True(MiningMgr.Instance.HasMinedToday());

		Tap("Mine/Rocks/Rock1");
		// 300 frames mine the tapped rock away, leaving one pending ore that the HUD counts as
		// "1".
		UnityHost.Step(300);
		Assert.Null(UnityHost.FindPath("Mine/Rocks/Rock1"));
		Assert.Equal(1, MiningMgr.Instance.GetNumPendingCollectibles());
		Assert.Equal("1", UnityHost.FindPath("HUDMgr/UIRoot/OreCount/Count").GetComponent<UILabel>().text);

		// 400 more frames run out the timer and return to the entrance, where the pending ore is
		// paid within 90 frames.
		UnityHost.Step(400);
		Assert.Equal("mine_entrance", SceneMgr.Instance.GetCurrentSceneType());
		UnityHost.Step(90);
		Assert.Equal(0, MiningMgr.Instance.GetNumPendingCollectibles());
		Assert.True(Wealth() > wealth);
	}

	[Fact]
	public void J83_LeavingEarlyAsksFirstAndASecondRunIsBoughtWithPremiumCurrency() {
		StartAt("mine_entrance");
		Tap("MineEntrance/EnterButton");
		UnityHost.Step(10);
		// Asking to leave early only opens the confirmation dialog; the scene stays the mine until
		// its right button is tapped.
		SceneMgr.Instance.GoToScene("mine_entrance");
		UnityHost.Step(5);
		Assert.Equal("mine", SceneMgr.Instance.GetCurrentSceneType());
		Tap("HUDMgr/DialogRoot/PositiveChoiceDialog/RightButton");
		UnityHost.Step(10);
		Assert.Equal("mine_entrance", SceneMgr.Instance.GetCurrentSceneType());

		Tap("MineEntrance/EnterButton");
		// With the free run spent and no premium currency, the second-run button buys nothing and
		// the player stays at the entrance.
		Tap("MineEntrance/SecondRunButton");
		UnityHost.Step(10);
		Assert.Equal("mine_entrance", SceneMgr.Instance.GetCurrentSceneType());
		Assert.False(MiningMgr.Instance.HasPaidForSecondaryMineAttempt());
		Award("(bx 5)");
		UnityHost.Step(60);
		Tap("MineEntrance/SecondRunButton");
		// The balance drops to 0, so the run's price took all the currency Award granted.
		Assert.Equal(0, Inventory.GetPremiumCurrency());
		Tap("MineEntrance/EnterButton");
		UnityHost.Step(10);
		Assert.Equal("mine", SceneMgr.Instance.GetCurrentSceneType());
		Assert.True(MiningMgr.Instance.HasSecondaryMinedToday());
	}

	// What an ore may pay: coins, premium currency, an ingredient or a collection piece.
	static int Wealth() {
		// Mixes units on purpose, since it is only compared with an earlier value to see that
		// something was paid; ingredients are summed over every key of the cooking manager's
		// ingredient table.
		return Inventory.GetCurrency() + Inventory.GetPremiumCurrency() + Inventory.GetOwnedMiningCollectibles().Count
			+ CookingMgr.Instance.ingredients.Keys.Sum(i => Inventory.GetNumIngredients(i));
	}

	[Fact]
	public void J84_TheSetsLastPieceGivesItsRewardAndADuplicateIsRefundedAtItsRarityPrice() {
		StartAt("city");
		Award("(profile_bool mine_tutorial)");
		// One pending collectible is paid out when the entrance scene comes up, here completing
		// its set.
		MiningMgr.Instance.AddPendingCollectibles(1);
		Go("mine_entrance");
		UnityHost.Step(40);
		Assert.True(Inventory.HasMiningCollectible("dino_skull"));
		Assert.True(Inventory.HasOutfit("dapper"));

		int coins = Inventory.GetCurrency();
		// A second pending piece is a duplicate; leaving for the city and coming back re-enters
		// the entrance so it pays out again, now as 25 coins, and both pieces count in the
		// profile's found total.
		MiningMgr.Instance.AddPendingCollectibles(1);
		Go("city");
		Go("mine_entrance");
		UnityHost.Step(60);
		Assert.Equal(coins + 25, Inventory.GetCurrency());
		Assert.Equal(25, Profile.GetValue("mine_beatnickels_earned", 0));
		Assert.Equal(2, Profile.GetValue("mine_artifacts_found", 0));
	}
}
