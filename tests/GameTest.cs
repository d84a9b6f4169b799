using System;
using System.IO;
using ChartboostSDK;
using Prime31;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as Program does, with a fresh GAME_DATA_DIR (and, when asked, the stand-in game server), and
// afterwards empties the world, the plugins' state and that folder.
public abstract class GameTest : IDisposable {
	protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
	protected GameServer server;

	protected GameTest() {
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
		// Without the stand-in server, the game's hosts go to a closed port on this machine.
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:1/");
		// A new process: the game's process-wide flag that only the first start signs in to Play Games starts over.
		typeof(GameServicesMgr).GetField("hasStarted", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
	}

	protected void StartServer() {
		server = GameServer.Start();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
	}

	protected void Start() {
		Program.Boot();
	}

	protected static LocalSerializedData Profile { get { return SaveData.Instance.GetPrivateData().GetLocalData(); } }

	// The start, then the local save set once the data is final, as Title does.
	protected void StartWithSave() {
		Start();
		LoadSave();
	}

	protected static void LoadSave() {
		UnityHost.Step(2);
		DataMgr.Instance.FinalizeData();
		SaveData.Instance.LoadLocalSave();
	}

	// A finger held on the screen for a frame, then lifted.
	protected static void Touch() {
		Input.SetMouseButton(0, true);
		UnityHost.Step(1);
		Input.SetMouseButton(0, false);
		UnityHost.Step(2);
	}

	// Runs frames until done holds (at most the given number), then asserts it.
	protected static void Until(Func<bool> done, int frames = 900) {
		for (int i = 0; i < frames && !done(); i++) UnityHost.Step(1);
		Assert.True(done());
	}

	// The program quits and starts again on the same device.
	protected void Restart() {
		Program.Quit();
		UnityHost.Reset();
		Program.Boot();
	}

	public virtual void Dispose() {
		UnityHost.Reset();
		TwitterCombo.TestReset();
		FacebookCombo.TestReset();
		GoogleIAB.TestReset();
		PlayGameServices.TestReset();
		EtceteraAndroid.TestReset();
		Chartboost.TestReset();
		Bugsnag.TestReset();
		Helpshift.TestReset();
		if (server != null) server.Dispose();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
		if (Directory.Exists(dataDir)) Directory.Delete(dataDir, true);
	}
}
