using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as Program does, with a fresh GAME_DATA_DIR, and removes that folder afterwards.
public abstract class GameTest : IDisposable {
	protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

	protected GameTest() {
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
	}

	protected void Start() {
		Program.Boot();
	}

	public virtual void Dispose() {
		UnityHost.Reset();
		if (Directory.Exists(dataDir)) Directory.Delete(dataDir, true);
	}
}
