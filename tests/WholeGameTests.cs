/*
 * Replays example command files through Program.Command while recording each scene switch and each
 * game event. Every line must be accepted; at the end the whole list of visited scenes, the pet's
 * name and an eaten-apple event are checked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The README's path for a new player, typed line by line as the program reads them.
public class WholeGameTests : GameTest {
	[Fact]
	public void ANewPlayerGoesFromTheTitleThroughTheCreatorToTheApartmentLevelMapCityShopKitchenArcadeAndBack() {
		StartServer();
		Start();
		var visited = new List<string>();
		var events = new List<string>();
		SceneMgr.Instance.OnSceneSwitched += (sender, args) => visited.Add(SceneMgr.Instance.currentSceneType);
		EventMgr.Instance.OnEvent += events.Add;

		// The files run in this order in one game, each going on from the state the last one left.
		foreach (string file in new[] { "new_player.txt", "level_up.txt", "city_kitchen.txt", "arcade.txt" })
			foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "examples", file)))
				Assert.True(Program.Command(line));

		Assert.Equal(new[] { "title", "intro", "beatnik_creator", "apartment", "level_map", "city", "food_store", "kitchen", "arcade", "omg", "arcade" }, visited);
		Assert.Equal("Ziggy", BeatnikMgr.Instance.currentBeatnik.GetBrain().GetName());
		Assert.Contains("food_eaten_apple", events);
	}
}
