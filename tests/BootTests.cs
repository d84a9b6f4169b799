/*
 * Boots the game twice. With its bundled resources, ApplicationLoader's activateOnLoad objects are
 * active after one frame, at 30 fps. With an empty resources folder they stay inactive while the
 * Google Play downloader is polled, until an expansion file appears.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class BootTests : GameTest {
	ApplicationLoader Loader { get { return Object.FindObjectsOfType<ApplicationLoader>().Single(); } }

	[Fact]
	public void J1_BootGateActivatesAtOnceWithBundledDataElseWaitsForTheExpansionFile() {
		Start();
		UnityHost.Step(1);
		Assert.NotEmpty(Loader.activateOnLoad);
		Assert.All(Loader.activateOnLoad, go => Assert.True(go.activeSelf));
		Assert.Equal(30, Application.targetFrameRate);

		UnityHost.Reset();
		UnityHost.ResourcesFolder = Directory.CreateDirectory(Path.Combine(dataDir, "no-resources")).FullName;
		int fetches = GooglePlayDownloader.FetchCount;
		Start();
		UnityHost.Step(5);
		Assert.All(Loader.activateOnLoad, go => Assert.False(go.activeSelf));
		Assert.True(GooglePlayDownloader.FetchCount - fetches >= 5);

		string obb = Directory.CreateDirectory(GooglePlayDownloader.GetExpansionFilePath()).FullName;
		// An empty file under this name is enough to end the wait.
		File.WriteAllText(Path.Combine(obb, "main.1.game.obb"), "");
		UnityHost.Step(2);
		Assert.All(Loader.activateOnLoad, go => Assert.True(go.activeSelf));
	}
}
