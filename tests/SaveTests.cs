/*
 * Boots with a local save, changes the profile, records, unlocks or the HUD, and often restarts to
 * read the values back from the save file in the test's own data folder. Other tests drive the
 * stats scene, the popup queue and the toast queue by frame steps and check which object is active
 * or already destroyed. LoadSave must run after each start before profile values are read.
 */
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;
using Xunit;

// Saves and the profile, save records, the stats screen, unlocks, narrator popups and toasts.
public class SaveTests : GameTest {
	/// <summary>
	/// The local save file that GetLocalSave reads; tests delete it, read its text or overwrite it.
	/// </summary>
	string PrivateFile { get { return Path.Combine(Application.persistentDataPath, "private.sav"); } }

	[Fact]
	public void J12_AValueSetIsReadBackByTheNextStartAndADirtySaveWritesByItself() {
		StartWithSave();
		Profile.SetValue("player_color", "teal");
		Restart();
		LoadSave();
		Assert.Equal("teal", Profile.GetValue("player_color", ""));
		Assert.False(SaveData.Instance.GetPrivateData().IsFreshData());
		// The value is read back after the restart, yet its key never appears in the file as plain
		// text.
		Assert.DoesNotContain("player_color", File.ReadAllText(PrivateFile));

		File.Delete(PrivateFile);
		// While saves are blocked, a dirtied save writes nothing even after 70 frames.
		SaveData.Instance.BlockSaves();
		SaveData.Instance.DataDirtied();
		UnityHost.Step(70);
		Assert.False(File.Exists(PrivateFile));
		SaveData.Instance.UnblockSaves();
		Profile.SetValue("player_color", "red");
		SaveData.Instance.DataDirtied();
		// Once unblocked, the write waits: there is no file after 30 frames, but there is one by
		// 70.
		UnityHost.Step(30);
		Assert.False(File.Exists(PrivateFile));
		UnityHost.Step(40);
		var saved = new PrivateSaveData();
		SaveData.Instance.GetLocalSave(ref saved);
		Assert.Equal("red", saved.GetLocalData().GetValue("player_color", ""));
	}

	[Fact]
	public void J14_ProfileValuesRaiseTheirEventsFeedWatchersAndABuffRunsOutWithItsTimer() {
		StartWithSave();
		var changed = new List<string>();
		// Set 3 and ModifyValue +2 each raise songs_played and then its watcher songs_today; the
		// final Set to the same 5 raises nothing, so the list has four keys and the watcher holds
		// 0 → 5 = 5.
		Profile.OnProfileIntChanged += key => changed.Add(key);
		Profile.AddIntDifferenceWatcher("songs_played", "songs_today");
		Profile.SetValue("songs_played", 3);
		Profile.ModifyValue("songs_played", 2);
		Profile.SetValue("songs_played", 5);
		Assert.Equal(5, Profile.GetValue("songs_today", 0));
		Assert.Equal(new[] { "songs_played", "songs_today", "songs_played", "songs_today" }, changed);

		Profile.CreateBuff("xp_buff", 2f, 10f);
		// 30 frames take about 1 off the 10-long timer, leaving 8.9 to 9.1.
		UnityHost.Step(30);
		Assert.Equal(2f, Profile.GetBuffVal("xp_buff"));
		Assert.InRange(Profile.GetBuffTime("xp_buff"), 8.9f, 9.1f);
		// After 310 frames in all the timer is done and the buff's value falls back to 1.
		UnityHost.Step(280);
		Assert.Equal(1f, Profile.GetBuffVal("xp_buff"));
		Assert.True(Profile.HasTimerFinished("xp_buff"));
	}

	[Fact]
	public void J15_RecordsReadBackWholeAnOlderVersionLoadsAndANewerSaveIsRefused() {
		StartWithSave();
		PrivateSaveData save = SaveData.Instance.GetPrivateData();
		var look = new BeatnikPublicData();
		look.SetPart(BeatnikParts.kEyes, "eyes_round");
		look.SetName("Ziggy");
		look.SetLevel(3);
		save.GetPublicSave().AddBeatnikData(look);
		var pet = new BeatnikPrivateData();
		pet.SetHappiness(0.9f);
		pet.SetEvolutionSnapshot(BeatnikParts.kEyes, look);
		save.AddBeatnikData(pet);
		var flat = new ApartmentSerializedData();
		flat.furniture["sofa"] = new FurnitureItem { name = "sofa", type = "seating", positionX = 2f, hasBeenPlaced = true, zOrder = 4 };
		save.AddApartmentData(flat);
		Profile.GetTaskSerializedData("first_task").state = TaskState.kCompleted;
		// The records are written on quit and read back into a new object after the restart, so
		// every field below has passed through the file.
		Restart();
		UnityHost.Step(2);
		save = new PrivateSaveData();
		SaveData.Instance.GetLocalSave(ref save);
		BeatnikPublicData snapshot = save.GetBeatnikData(0).GetEvolutionSnapshot(BeatnikParts.kEyes);
		Assert.Equal(new[] { "Ziggy", "eyes_round", "3" }, new[] { save.GetPublicSave().GetBeatnikData(0).GetName(), snapshot.GetPart(BeatnikParts.kEyes), snapshot.GetLevel().ToString() });
		Assert.Equal(0.9f, save.GetBeatnikData(0).GetHappiness());
		FurnitureItem sofa = save.GetApartmentData(0).furniture["sofa"];
		Assert.Equal((2f, true, 4), (sofa.positionX, sofa.hasBeenPlaced, sofa.zOrder));
		Assert.Equal(TaskState.kCompleted, save.GetLocalData().GetTaskSerializedData("first_task").state);

		// A lamp saved at version 4, before the draw order: it loads with the default order.
		var old = new MemoryStream();
		var w = new BinaryWriter(old);
		// The fields are written in the order Load reads them; with no draw order among them,
		// zOrder keeps -1.
		w.Write(4); w.Write("lamp"); w.Write(1f); w.Write(2f); w.Write("lighting"); w.Write(true);
		old.Position = 0;
		var lamp = new FurnitureItem();
		lamp.Load(new BinaryReader(old));
		Assert.Equal(("lamp", -1), (lamp.name, lamp.zOrder));

		// A save from a newer game (version 5) is refused: defaults instead, the file marked invalid.
		using (Aes aes = Aes.Create()) {
			aes.Key = new byte[16];
			aes.IV = new byte[16];
			using (var file = new CryptoStream(File.Create(PrivateFile), aes.CreateEncryptor(), CryptoStreamMode.Write))
				new BinaryWriter(file).Write(5);
		}
		var newer = new PrivateSaveData();
		SaveData.Instance.GetLocalSave(ref newer);
		Assert.False(newer.GetValid());
		Assert.True(newer.IsFreshData());
		// loadedVersion still reports 5 although the data was refused.
		Assert.Equal(5, newer.loadedVersion);
	}

	[Fact]
	public void J16_TheStatsScreenShowsItsUIWhileItsSceneIsUp() {
		StartWithSave();
		SceneMgr.Instance.GoToScene("stats");
		UnityHost.Step(3);
		// The stats UI is found under the HUD's root, not inside the stats scene.
		GameObject ui = HUDMgr.Instance.uiRoot.transform.Find("StatsUI").gameObject;
		Assert.True(ui.activeInHierarchy);

		SceneMgr.Instance.GoToScene("last_scene");
		UnityHost.Step(3);
		// Leaving the scene destroys the UI; Unity's == null is true for a destroyed object.
		Assert.True(ui == null);
	}

	[Fact]
	public void J62_AFreshSaveGetsItsStartingUnlocksOnceAndAGateOpensOnlyWithAllItsParts() {
		StartWithSave();
		UnlockSerializedData city = UnlockMgr.Instance.GetData("scene_city");
		// A fresh save starts with the city unlocked and the unlock already witnessed.
		Assert.True(city.GetUnlocked() && city.GetWitnessedUnlock());
		UnlockMgr.Instance.Lock("scene_city");
		Restart();
		LoadSave();
		// The lock is saved and the starting unlock is not granted again on the next start.
		Assert.False(UnlockMgr.Instance.GetData("scene_city").GetUnlocked());

		// The gate needs both names; its GenericUnlockable with no components is there for the
		// gate's own object, whose active state the asserts below read.
		var gate = Program.Make<AndUnlockable>("Gate", g => {
			g.unlockNames = new[] { "scene_lab", "scene_mine" };
			g.gameObject.AddComponent<GenericUnlockable>().components = new MonoBehaviour[0];
		});
		var events = new List<string>();
		gate.OnUnlocked += (s, e) => events.Add("unlocked");
		gate.OnLocked += (s, e) => events.Add("locked");
		// One frame lets the gate start and hide itself while a part is still locked.
		UnityHost.Step(1);
		Assert.False(gate.gameObject.activeSelf);
		UnlockMgr.Instance.Unlock("scene_lab");
		Assert.False(gate.gameObject.activeSelf);
		UnlockMgr.Instance.Unlock("scene_mine");
		Assert.True(gate.gameObject.activeSelf);
		UnlockMgr.Instance.Lock("scene_lab");
		Assert.False(gate.gameObject.activeSelf);
		// Exactly one unlocked and one locked event: the first unlock, which left a part locked,
		// raised nothing.
		Assert.Equal(new[] { "unlocked", "locked" }, events);
	}

	[Fact]
	public void J65_PopupsShowOneAtATimeAndTheTextEntryReturnsWhatWasTyped() {
		StartWithSave();
		SceneMgr.Instance.LoadPersistentScenes();
		UnityHost.Step(1);
		// The second popup waits inactive while the first shows, and the profile marks a popup as
		// on screen.
		Popup first = PopupMgr.Instance.CreatePopup("dismiss_beatnik");
		var entry = (PopupTextEntry)PopupMgr.Instance.CreatePopup("name_beatnik");
		UnityHost.Step(2);
		Assert.True(first.gameObject.activeInHierarchy);
		Assert.False(entry.gameObject.activeSelf);
		Assert.True(Profile.GetValue("popup_onscreen", false));

		// Two touches dismiss the first popup and bring up the queued text entry.
		Touch();
		Touch();
		Assert.True(first == null);
		Assert.True(entry.gameObject.activeInHierarchy);
		Assert.EndsWith("What is your Beatnik's name?", entry.description.text);
		var typed = new List<string>();
		entry.OnTextEntered += (s, args) => typed.Add(args.text);
		// Typed as "Zig[gy]/@", the name is reported as "Ziggy", with the brackets and "/@" gone.
		entry.input.value = "Zig[gy]/@";
		UnityHost.Tap(entry.confirm.transform.parent.gameObject);
		UnityHost.Step(1);
		Assert.False(PopupMgr.Instance.HasActivePopup());
		Assert.False(Profile.GetValue("popup_onscreen", true));

		// Confirmed without typing, the entry reports an empty string; the event is raised by the
		// tap itself, with no frame stepped.
		entry = (PopupTextEntry)PopupMgr.Instance.CreatePopup("name_beatnik");
		entry.OnTextEntered += (s, args) => typed.Add(args.text);
		UnityHost.Step(1);
		UnityHost.Tap(entry.confirm.transform.parent.gameObject);
		Assert.Equal(new[] { "Ziggy", "" }, typed);
	}

	[Fact]
	public void J66_ToastsQueueAndTheirAnimationEndsThem() {
		StartWithSave();
		// Of the two toasts passed true, only the first reaches the list; the later one is never
		// created.
		HUDMgr.Instance.CreateToast("Saved!", ToastType.kOther, null, true);
		HUDMgr.Instance.CreateToast("Saved again!", ToastType.kOther, null, true);
		HUDMgr.Instance.CreateToast("New song");
		UnityHost.Step(1);
		ToastUI[] toasts = HUDMgr.Instance.toastRoot.GetComponentsInChildren<ToastUI>(true);
		Assert.Equal(new[] { "Saved!", "New song" }, System.Array.ConvertAll(toasts, t => t.text.text));
		Assert.True(toasts[0].gameObject.activeInHierarchy);
		// The next toast waits inactive until the one before it ends.
		Assert.False(toasts[1].gameObject.activeSelf);

		// 32 frames play the first toast's animation to its end, which destroys it and shows the
		// next.
		UnityHost.Step(32);
		Assert.True(toasts[0] == null);
		Assert.True(toasts[1].gameObject.activeInHierarchy);
	}
}
