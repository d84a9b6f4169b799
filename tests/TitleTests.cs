/*
 * Drives the game end to end through UnityHost taps and polling against a local game server,
 * checking the title flow and the online services. Each test calls StartServer, sets server or
 * device flags so they apply at launch, then calls Start, taps through the title and waits with
 * Until for scenes or data to change. Restart relaunches on the same data, while Quit plus
 * deleting dataDir acts as a fresh device. Assertions read client singletons alongside the
 * server's recorded requests, sessions and saves.
 */
using System;
using System.IO;
using System.Linq;
using Android;
using UnityEngine;
using Xunit;

// The title and the online services: the start flow, content download, cloud saves, sign-in and config, friends,
// the newsfeed, the remote banner and the debug auth tests, against the stand-in game server.
public class TitleTests : GameTest {
	/// <summary>
	/// Tests set SignInFails and PlayerId on this object to shape what sign-in returns.
	/// </summary>
	static JavaAuthentication Google { get { return AndroidBridge.Activity.Authentication; } }
	static string SceneType { get { return SceneMgr.Instance.currentSceneType; } }
	/// <summary>
	/// Counts every recorded request under /bundles/, so a count that stays the same across
	/// relaunches means content came from the local cache.
	/// </summary>
	int BundleGets { get { return server.Requests.Count(r => r.Path.StartsWith("/bundles/")); } }

	static void Tap(string path) {
		// Waits for the path to exist before tapping, because UI built over several frames would
		// otherwise be null here.
		Until(() => UnityHost.FindPath(path) != null);
		UnityHost.Tap(UnityHost.FindPath(path));
	}

	// The player taps Play on the title and the game goes on to its start scene.
	static void Play() {
		Tap("Title/UIRoot/PlayButton");
		// Only waits for the scene to leave the title, so callers assert which scene it became.
		Until(() => SceneType != "title");
	}

	[Fact]
	public void J2_NewPlayerSeesTheLogosOnceSignsInDownloadsAndStartsWithTheIntro() {
		StartServer();
		// Set before Start so the first config download carries net_timeout 7, which DataMgr is
		// later checked for.
		server.Config = "(global (net_timeout 7))";
		Start();
		// On a first launch the logos show and the scene root is absent; after Restart the reverse
		// holds, since the first Play stored play_button_pressed_first_time.
		Until(() => UnityHost.FindPath("Title/Logo") != null);
		Assert.Null(UnityHost.FindPath("Title/SceneRoot"));
		Play();

		Assert.Equal("intro", SceneType);
		Assert.Equal(1, server.SessionCount);
		Assert.True(SaveData.Instance.hasLoaded && DataMgr.Instance.hasFinalized);
		Assert.Equal(7, DataMgr.Instance.GetFileArray("global").GetTaggedInt("net_timeout"));
		Assert.True(Profile.GetValue("play_button_pressed_first_time", false));
		Restart();
		// Two frames let the relaunched title build its scene root.
		UnityHost.Step(2);
		Assert.NotNull(UnityHost.FindPath("Title/SceneRoot"));
		Assert.Null(UnityHost.FindPath("Title/Logo"));
	}

	[Fact]
	public void J2_FailedSignInStillStartsTheGameAndAFailedDownloadPutsPlayBack() {
		StartServer();
		// Both failures are set before Start so the first sign-in and download attempts fail.
		Google.SignInFails = true;
		AndroidBridge.Activity.Downloader.DiskFull = true;
		Start();
		Tap("Title/UIRoot/PlayButton");
		// A failed download shows as the downloading UI going away and the Play button coming
		// back.
		Until(() => UnityHost.FindPath("Title/UIRoot/PlayButton") != null && UnityHost.FindPath("Title/UIRoot/DownloadingUI") == null);
		Assert.True(OTAAssetMgr.Instance.HadError());
		Assert.False(DingoMgr.Instance.IsAuthenticated());

		// Clearing DiskFull lets the retry succeed; SessionCount stays 0 because sign-in still
		// fails, yet the game reaches the intro.
		AndroidBridge.Activity.Downloader.DiskFull = false;
		Play();
		Assert.Equal("intro", SceneType);
		Assert.Equal(0, server.SessionCount);
	}

	[Fact]
	public void J3_ContentDownloadsWithProgressThenComesFromTheCacheEvenWithTheServerGone() {
		StartServer();
		Start();
		Tap("Title/UIRoot/PlayButton");
		float fill = 0;
		// Keeps the highest fill seen over the polled frames, since the bar may be gone once the
		// download is done.
		Until(() => {
			GameObject bar = UnityHost.FindPath("Title/UIRoot/DownloadingUI/FillBar");
			if (bar != null) fill = Math.Max(fill, bar.GetComponent<UI2DSprite>().fillAmount);
			return OTAAssetMgr.Instance.IsDone();
		});
		Until(() => SceneType == "intro");
		Assert.True(fill > 0);
		// Seven bundle requests on the first run; the same seven after Restart, and a working
		// intro with the server Offline, show that later launches read the Bundles folder.
		Assert.Equal(7, BundleGets);
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Bundles", "scenes.unity3d")));
		Assert.True(OTAAssetMgr.Instance.HasLoadedSong("first_steps"));

		Restart();
		Play();
		Assert.Equal(7, BundleGets);
		server.Offline = true;
		Restart();
		Play();
		Assert.Equal("intro", SceneType);
		Assert.NotNull(OTAAssetMgr.Instance.GetAsset<AudioClip>("audio", "Intro_Cutscene"));
	}

	[Fact]
	public void J13_ProgressIsSavedToTheCloudAndAnotherDeviceOffersItAndKeepsTheChoice() {
		StartServer();
		Start();
		Play();
		int puts = server.PutCount;
		SceneMgr.Instance.GetCurrentScene().SendMessage("CutsceneFinished");
		// Finishing the cutscene should push at least two more saves to the server, polled with a
		// limit of 2000.
		Until(() => server.PutCount >= puts + 2, 2000);

		// The same player on a new device.
		Program.Quit();
		UnityHost.Reset();
		// Removing the data directory drops the local save, so the next Start sees only the cloud
		// copy.
		Directory.Delete(dataDir, true);
		Start();
		Tap("Title/UIRoot/PlayButton");
		Until(() => UnityHost.FindPath("Title/UIRoot/CloudSaveUI") != null);
		Assert.Equal(SystemInfo.deviceModel, UnityHost.FindPath("Title/UIRoot/CloudSaveUI/CloudDevice").GetComponent<UILabel>().text);
		// Keeping this device's save asks to confirm; closing that offers the choice again.
		Tap("Title/UIRoot/CloudSaveUI/LocalButton");
		Assert.Null(UnityHost.FindPath("Title/UIRoot/CloudSaveUI"));
		Tap("HUDMgr/DialogRoot/PositiveChoiceDialog/CloseButton");
		Tap("Title/UIRoot/CloudSaveUI/CloudButton");
		Until(() => SceneType != "title");

		// Taking the cloud save restores intro_watched, so the game skips the intro and opens
		// beatnik_creator.
		Assert.Equal("beatnik_creator", SceneType);
		Assert.True(Profile.GetValue("intro_watched", false));
	}

	[Fact]
	public void J86_SignInGivesASessionAndARequestAnsweredOAuthFailSignsInAgainAndIsResent() {
		StartServer();
		server.AddEvent(new GameServer.Event { Id = 3, Minigame = "bounce" });
		Start();
		Play();
		Until(() => Profile.GetTimedEvents().ContainsKey(3));
		Assert.Contains(server.Requests, r => r.Path.Contains("/remoteconfig/getconfig/") && r.Path.Contains(DingoMgr.Instance.GetDingoSessionId()));
		string session = DingoMgr.Instance.GetDingoSessionId();

		// Once sessions expire, the next event update fails. The client signs in again, which is
		// the second authenticate call. It gets a new session id and resends the update, and that
		// resent update brings event 4.
		server.ExpireSessions();
		server.AddEvent(new GameServer.Event { Id = 4, Minigame = "bounce" });
		TimedEventMgr.Instance.RequestEventUpdate();
		Until(() => Profile.GetTimedEvents().ContainsKey(4));
		Assert.Equal(2, server.Requests.Count(r => r.Path.EndsWith("/auth/authenticate_by_oauth_access_token/")));
		Assert.NotEqual(session, DingoMgr.Instance.GetDingoSessionId());
		Assert.Equal(1, server.SessionCount);
	}

	[Fact]
	public void J87_FriendsPublicSavesAreFetchedAndRead() {
		StartServer();
		Start();
		Play();
		SaveData.Instance.Save();
		// Waits for the player's public save, then registers it as the save of two friends.
		Until(() => server.GetSave(Google.PlayerId, true) != null);
		server.AddFriend("ann", server.GetSave(Google.PlayerId, true));
		server.AddFriend("bob", server.GetSave(Google.PlayerId, true));

		Restart();
		// The relaunch signs in as a different player, whose friends ann and bob both hold the
		// first player's save.
		Google.PlayerId = "carl";
		Play();
		Until(() => FriendDataMgr.Instance.friendSaves.Count == 2);
		Assert.All(FriendDataMgr.Instance.friendSaves, save => Assert.True(save.GetValid()));
		Assert.Equal("Player", FriendDataMgr.Instance.friendSaves[0].GetPlayerIdentifier());
	}

	[Fact]
	public void J64_NewsfeedCardsComeFromTheServerNewestFirst_BackClosesTheFeed_AnEventLinkOpensItsBoardThatItsButtonCloses() {
		StartServer();
		server.AddEvent(new GameServer.Event { Id = 7, Minigame = "bounce" });
		server.AddNewsfeedCard(new GameServer.NewsfeedCard { Id = 1, Title = "Old news" });
		server.AddNewsfeedCard(new GameServer.NewsfeedCard { Id = 2, Title = "Bounce event", Url = "event://bounce/7", UrlText = "Play" });
		Start();
		Play();
		Until(() => Profile.GetTimedEvents().ContainsKey(7));
		Program.Command("tap HUDMgr/NewsfeedButton");

		Transform table = UnityHost.FindPath("HUDMgr/SettingsUI/Newsfeed/ScrollView/Table").transform;
		// Card 2 was added after card 1 yet is listed first.
		Assert.Equal(new[] { "Bounce event", "Old news" }, Enumerable.Range(0, table.childCount).Select(i => table.GetChild(i).Find("Collapsed/Title").GetComponent<UILabel>().text));
		Program.Command("back");
		Assert.False(HUDMgr.Instance.settingsUI.activeSelf);
		Program.Command("tap HUDMgr/NewsfeedButton");
		// Card 2's link names minigame bounce and event 7, which the leaderboard fields are then
		// checked against.
		UnityHost.Tap(table.GetChild(0).Find("URL").gameObject);
		Assert.True(HUDMgr.Instance.leaderboardsUI.activeSelf);
		Assert.Equal("bounce", HUDMgr.Instance.leaderboardMinigameTag);
		Assert.Equal(7, HUDMgr.Instance.leaderboardEvent.GetEventId());
		Until(() => HUDMgr.Instance.leaderboardRankLabel.text == "-");
		Program.Command("tap HUDMgr/LeaderboardsUI/CloseButton");
		Assert.False(HUDMgr.Instance.leaderboardsUI.activeSelf);
	}

	[Fact]
	public void J96_RemoteBannerDownloadsTheImageAtTheUrlInGlobal() {
		StartServer();
		// A 24-byte buffer filled from a byte table is served as banner.png.
		var png = new byte[24];
		new byte[] { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 64, 0, 0, 0, 32 }.CopyTo(png, 0);
		server.AddImage("banner.png", png);
		server.Config = "(global (banner_image_url \"" + server.Url + "images/banner.png\"))";
		Start();
		Play();
		Texture texture = UnityHost.FindPath("HUDMgr/RemoteBanner").GetComponent<MeshRenderer>().material.mainTexture;
		// Polls until the banner texture reports width 64, showing the downloaded image replaced
		// the one the banner started with.
		Until(() => texture.width == 64);
		Assert.Equal(32, texture.height);
	}

	[Fact]
	public void J98_DebugAuthCallsReachTheServerAndLogItsAnswer() {
		StartServer();
		Start();
		UnityHost.Step(2);
		var log = new StringWriter();
		// Console output is captured for the auth tests' logs and restored in finally, even if
		// Until times out.
		TextWriter stdout = Console.Out;
		Console.SetOut(log);
		try {
			Program.Make<AuthenticationTest>("AuthenticationTest");
			Program.Make<AuthenticationTestAndroid>("AuthenticationTestAndroid");
			Until(() => log.ToString().Contains("session_id"), 300);
		}
		finally {
			Console.SetOut(stdout);
		}
		// The server must have seen the gamecenter call, and the log must hold the authcode built
		// from the player's id.
		Assert.Contains(server.Requests, r => r.Path == "/1/ios/auth/authenticate_by_gamecenter/");
		Assert.Contains("authcode-" + Google.PlayerId, log.ToString());
	}
}
