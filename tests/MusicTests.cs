/*
 * Checks music playback and its effects across the game: the music player screen, profile
 * counters, genre dialogs, toasts, scene audio, the pet's theme tracks and the beat clock. Song
 * writes WAV click tracks at a chosen tempo into a per-test folder that MUSIC_DIR names; songs
 * have to be written before StartInShop for the library to hold them. StartInShop starts the
 * server with an audio bundle, boots, passes the title and moves to the coffee shop. Step and GoTo
 * run frames until a condition holds and then assert it, and the Player, Toasts, Dialogs, Rows and
 * Titles properties read the live objects afresh on each access.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Music: playback, the music player screen, song credit, genre unlocks, the song-count gate, scene audio and the
// beat clock. The phone's music library is a folder of click tracks written here (MUSIC_DIR).
public class MusicTests : GameTest {
	readonly string music;

	public MusicTests() {
		// Under dataDir, so the base Dispose removes it along with its songs.
		music = Path.Combine(dataDir, "music");
		Directory.CreateDirectory(music);
		Environment.SetEnvironmentVariable("MUSIC_DIR", music);
	}

	public override void Dispose() {
		base.Dispose();
		Environment.SetEnvironmentVariable("MUSIC_DIR", null);
	}

	// A click track of the library, one click a beat, tagged in index.txt.
	void Song(string artist, string title, string genre, float seconds, float bpm = 120f) {
		string file = artist + " - " + title + ".wav";
		int rate = 8000, n = (int)(seconds * rate);
		using (var w = new BinaryWriter(File.Create(Path.Combine(music, file)))) {
			// RIFF header and fmt chunk: PCM, one channel, the sample rate, a byte rate of rate*2,
			// a block align of 2 and 16 bits a sample; 36 + n*2 counts the remaining header bytes
			// plus the data.
			w.Write("RIFF".ToCharArray()); w.Write(36 + n * 2); w.Write("WAVEfmt ".ToCharArray());
			w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(rate); w.Write(rate * 2); w.Write((short)2); w.Write((short)16);
			w.Write("data".ToCharArray()); w.Write(n * 2);
			// Samples between clicks: 8000 × 60 / bpm, so 4000 at 120 bpm and 4800 at 100 bpm,
			// i.e. the 0.6 s beat the beat clock test expects.
			int beat = (int)(rate * 60f / bpm);
			for (int i = 0; i < n; i++) w.Write((short)(i % beat < 80 ? Math.Sin(i * 0.8) * 20000 : 0));
		}
		// Tab-separated row: file, title, artist, an empty field, genre and the year 2001; rows
		// are appended in call order.
		File.AppendAllText(Path.Combine(music, "index.txt"), string.Join("\t", file, title, artist, "", genre, "2001") + "\n");
	}

	// From the start: the title's Play button, the downloads, then the coffee shop.
	void StartInShop() {
		StartServer();
		// The audio bundle is set on the server before the start, so the game's download at the
		// start finds it.
		server.SetBundle("audio", 1, "*\t60");
		Start();
		UnityHost.Step(70);
		UnityHost.Tap(UnityHost.FindPath("Title/UIRoot/PlayButton"));
		// Leaving the title can take many frames, so 900 are allowed.
		Step(() => SceneMgr.Instance.currentSceneType != "title", 900);
		GoTo("coffee_shop");
	}

	static void GoTo(string scene) {
		SceneMgr.Instance.GoToScene(scene);
		// Up to 90 frames for the scene change, then one more before the caller checks its audio
		// or objects.
		Step(() => SceneMgr.Instance.GetCurrentScene() && SceneMgr.Instance.GetCurrentScene().sceneType == scene, 90);
		UnityHost.Step(1);
	}

	/// <summary>
	/// Same loop-then-assert as GameTest.Until, but the frame limit must always be given.
	/// </summary>
	static void Step(Func<bool> until, int max) {
		for (int i = 0; i < max && !until(); i++) UnityHost.Step(1);
		Assert.True(until());
	}

	static MasterMusicPlayer Player { get { return MasterMusicPlayer.Instance; } }
	static string[] Toasts {
		// Inactive toasts are included, so earlier toasts still under toastRoot are listed too, in
		// hierarchy order.
		get { return HUDMgr.Instance.toastRoot.GetComponentsInChildren<ToastUI>(true).Select(t => t.text.text).ToArray(); }
	}
	static string[] Dialogs {
		// Each dialog as "title: description", with inactive ones included.
		get { return HUDMgr.Instance.dialogRoot.GetComponentsInChildren<GenericDialogUI>(true).Select(d => d.titleText.text + ": " + d.descText.text).ToArray(); }
	}

	static void PlayLibrary() {
		// Two frames let playback start before the caller checks the state or the toasts.
		Player.Play(new LocalPlaylist(LocalMusicPlayer.Instance.songList));
		UnityHost.Step(2);
	}

	[Fact]
	public void J68_ALibrarySongPlaysPausesSeeksSkipsAndIsAnnounced() {
		Song("Ana", "First Light", "Rock", 20f);
		Song("Ben", "Second Wind", "Pop", 20f);
		StartInShop();
		PlayLibrary();

		Assert.Equal(PlaybackState.kPlaying, Player.GetPlaybackState());
		Assert.Equal("First Light", Player.GetCurrentSong().GetTitle());
		Assert.Equal(new[] { "Now playing: First Light by Ana" }, Toasts);

		Player.Pause();
		UnityHost.Step(60);
		Assert.Equal(PlaybackState.kPaused, Player.GetPlaybackState());
		// Seeking while paused and then resuming: 31 frames later the song time must lie between
		// 12.9 and 13.2, so the 60 paused frames before add nothing.
		Player.Seek(12f);
		Player.Resume();
		UnityHost.Step(31);
		Assert.InRange(Player.GetSongTime(), 12.9f, 13.2f);

		Player.NextSong();
		UnityHost.Step(2);
		Assert.Equal("Second Wind", Player.GetCurrentSong().GetTitle());
		Assert.Equal("Now playing: Second Wind by Ben", Toasts.Last());

		// Going to the background pauses the music; coming back resumes it.
		UnityHost.SendApplicationMessage("OnApplicationPause", true);
		Assert.Equal(PlaybackState.kPaused, Player.GetPlaybackState());
		UnityHost.SendApplicationMessage("OnApplicationPause", false);
		Assert.Equal(PlaybackState.kPlaying, Player.GetPlaybackState());
	}

	static SongListItem[] Rows {
		get { return UnityEngine.Object.FindObjectsOfType<SongListItem>(); }
	}

	static string[] Titles { get { return Rows.Select(r => r.TitleLabel.text).ToArray(); } }

	[Fact]
	public void J69_TheMusicPlayerSearchesSortsShufflesAndPlaysTheSongPicked() {
		Song("Cy", "Apples", "Rock", 20f);
		Song("Ana", "Bananas", "Pop", 20f);
		Song("Ben", "Cherries", "Pop", 20f);
		StartInShop();
		UnityHost.Tap(UnityHost.FindPath("HUDMgr/MusicPlayerButton"));
		UnityHost.Step(2);

		// Opening the player screen is recorded in the profile.
		Assert.True(Profile.GetValue("music_player_open", false));
		// The game's own songs, downloaded at the start, follow the phone's.
		Assert.Equal(new[] { "Apples", "Bananas", "Cherries", "First Steps", "Lullaby" }, Titles);

		NewMusicPlayerUI ui = HUDMgr.Instance.musicPlayerUI;
		// Search ignores case and matches artists too: BEN finds Cherries by Ben, and an empty
		// search lists all five again.
		ui.InputField.value = "BEN";
		Assert.Equal(new[] { "Cherries" }, Titles);
		ui.InputField.value = "";
		Assert.Equal(5, Titles.Length);

		// By artist the library orders Ana, Ben, Cy, and the downloaded songs follow.
		UnityHost.Tap(ui.ByArtistToggle.gameObject);
		Assert.Equal(new[] { "Bananas", "Cherries", "Apples", "First Steps", "Lullaby" }, Titles);

		// The tapped row must start Cherries, with a 4-song playlist and no toast announcing it.
		UnityHost.Tap(Rows[1].gameObject);
		UnityHost.Step(2);
		Assert.Equal("Cherries", Player.GetCurrentSong().GetTitle());
		Assert.Equal(4, Player.GetCurrentPlaylist().GetNumSongs());
		Assert.Empty(Toasts);

		// Shuffle keeps the current song first and builds a playlist of all five songs.
		UnityHost.Tap(ui.ShuffleToggle.gameObject);
		UnityHost.Step(2);
		Playlist shuffled = Player.GetCurrentPlaylist();
		Assert.Equal("Cherries", shuffled.GetSong(0).GetTitle());
		Assert.Equal(5, shuffled.GetNumSongs());

		// Tapping play while a song plays pauses it.
		UnityHost.Tap(ui.PlayButton.gameObject);
		Assert.Equal(PlaybackState.kPaused, Player.GetPlaybackState());
		UnityHost.Tap(UnityHost.FindPath("HUDMgr/MusicPlayerUI/CloseButton"));
		Assert.False(ui.gameObject.activeSelf);
		Assert.False(Profile.GetValue("music_player_open", true));
	}

	[Fact]
	public void J70_ASongPlayedToTheEndIsCreditedUnlessCreditIsSuppressed() {
		// Three-second songs end within 100 frames; a Classic Rock song counts toward
		// rock_genre_listens.
		Song("Ana", "First Light", "Classic Rock", 3f);
		Song("Ben", "Second Wind", "Pop", 3f);
		StartInShop();
		PlayLibrary();
		Assert.True(XPMgr.Instance.HasActiveMusicBuff());

		UnityHost.Step(100);
		Assert.Equal(1, Profile.GetValue("songs_finished", 0));
		Assert.Equal(1, Profile.GetValue("in_app_songs_finished", 0));
		Assert.Equal(1, Profile.GetValue("rock_genre_listens", 0));

		// With credit suppressed the music buff is gone; the second song still ends, so
		// in_app_songs_finished reaches 2, but songs_finished and the pop listens stay where they
		// were.
		Player.isCreditSuppressed = true;
		Assert.False(XPMgr.Instance.HasActiveMusicBuff());
		UnityHost.Step(100);
		// Once the second library song ends, playback moves on to First Steps.
		Assert.Equal("First Steps", Player.GetCurrentSong().GetTitle());
		Assert.Equal(1, Profile.GetValue("songs_finished", 0));
		Assert.Equal(2, Profile.GetValue("in_app_songs_finished", 0));
		Assert.Equal(0, Profile.GetValue("pop_genre_listens", 0));
	}

	[Fact]
	public void J71_TheListenThatReachesAGenreThresholdUnlocksItsItemOnce() {
		Song("Ana", "One", "Rock", 3f);
		Song("Ana", "Three", "Rock", 3f);
		Song("Ana", "Two", "Rock", 3f);
		StartInShop();
		Assert.False(Furniture.IsUnlocked("armchair"));
		PlayLibrary();

		// One rock listen is not enough to show a dialog.
		UnityHost.Step(100);
		Assert.Empty(Dialogs);
		UnityHost.Step(100);
		Assert.Equal(2, GenreListenCounter.Instance.GetGenreListens("rock"));
		// The second listen reaches the threshold of 2: one dialog, the armchair unlocked and
		// genre_unlocks at 1.
		Assert.EndsWith("by listening to 2 rock songs!", Assert.Single(Dialogs));
		Assert.True(Furniture.IsUnlocked("armchair"));
		Assert.Equal(1, Profile.GetValue("genre_unlocks", 0));

		// A third listen past the threshold brings no second dialog and no further unlock.
		UnityHost.Step(100);
		Assert.Equal(3, GenreListenCounter.Instance.GetGenreListens("rock"));
		Assert.Single(Dialogs);
		Assert.Equal(1, Profile.GetValue("genre_unlocks", 0));
	}

	[Fact]
	public void J72_TheSongQuizIsRefusedWithTooFewSongs() {
		// One library song plus the two downloaded ones make the 3 in the dialog, one short of the
		// quiz's 4.
		Song("Ana", "One", "Rock", 3f);
		StartInShop();

		SceneMgr.Instance.GoToScene("whatthatsong");
		UnityHost.Step(5);

		Assert.Equal("coffee_shop", SceneMgr.Instance.currentSceneType);
		Assert.Equal("More music needed: You have 3 songs. This game needs at least 4.", Assert.Single(Dialogs));
	}

	[Fact]
	public void J73_SceneMusicStopsForTheMusicPlayerAndResumesWhereItWasAfterAVisit() {
		Song("Ana", "One", "Rock", 20f);
		StartInShop();
		AudioMgr audio = AudioMgr.Instance;
		Assert.Equal("coffee_shop_bgm", audio.bgmSource.clip.name);
		Assert.True(audio.bgmSource.isPlaying && audio.ambientSource.isPlaying);

		PlayLibrary();
		// Library music silences the scene's bgm and ambient sources, and pausing it brings both
		// back.
		Assert.False(audio.bgmSource.isPlaying || audio.ambientSource.isPlaying);
		Player.Pause();
		Assert.True(audio.bgmSource.isPlaying && audio.ambientSource.isPlaying);

		UnityHost.Step(90);
		// bgm time before the visit; on return the clip must resume within -0.1 to +0.2 s of it.
		float at = audio.bgmSource.time;
		GoTo("food_store");
		Assert.Equal("food_store_bgm", audio.bgmSource.clip.name);
		// The food store has no ambient clip.
		Assert.Null(audio.ambientSource.clip);
		GoTo("coffee_shop");
		Assert.Equal("coffee_shop_bgm", audio.bgmSource.clip.name);
		Assert.InRange(audio.bgmSource.time, at - 0.1f, at + 0.2f);
	}

	[Fact]
	public void J25_ThePetsThemeSongPlaysItsTracksWhileNoMusicPlaysAndKeepsItsPlace() {
		Song("Ana", "One", "Rock", 20f);
		StartInShop();
		Beatnik pet = BeatnikMgr.Instance.CreateNewBeatnik();
		// The body, palette and personality set here name the three theme tracks checked below.
		pet.GetComponent<BeatnikBuilder>().SetPart(BeatnikParts.kBody, "tall");
		pet.GetComponent<BeatnikBuilder>().SetColorPalette("ocean");
		pet.GetComponent<BeatnikBrain>().SetPersonality("grumpy");
		BeatnikMgr.Instance.AddBeatnikToSaveData(pet);
		BeatnikMgr.Instance.SetCurrentBeatnik(pet);
		GoTo("apartment");
		AudioSource[] tracks = UnityEngine.Object.FindObjectOfType<BeatnikSongPlayer>().trackSources;
		Assert.Equal(new[] { "id_personality_grumpy", "id_body_tall", "id_color_ocean" }, tracks.Select(t => t.clip.name));
		Assert.All(tracks, t => Assert.True(t.isPlaying));

		PlayLibrary();
		Assert.All(tracks, t => Assert.False(t.isPlaying));
		Player.Pause();
		Assert.All(tracks, t => Assert.True(t.isPlaying));

		UnityHost.Step(60);
		float at = tracks[0].time;
		GoTo("coffee_shop");
		GoTo("apartment");
		tracks = UnityEngine.Object.FindObjectOfType<BeatnikSongPlayer>().trackSources;
		// After the round trip the new song player's tracks resume near the old time and stay in
		// step with each other.
		Assert.InRange(tracks[0].time, at - 0.01f, at + 0.2f);
		Assert.Equal(tracks[0].time, tracks[2].time);
	}

	[Fact]
	public void BeatClock_FindsTheBeatsOfAClickTrackAtItsTempo_AndFailsOnATooShortSong() {
		// A 10 s track at 100 bpm to be analysed, followed by a 1 s track that analysis must
		// reject.
		Song("Metro", "Nome", "Pop", 10f, 100f);
		Song("Zed", "Blip", "Pop", 1f);
		StartInShop();
		PlayLibrary();
		BeatClock clock = BeatClock.Instance;
		// Up to 500 frames, each after a 10 ms sleep, until beat data exists; then 45 more frames.
		for (int i = 0; i < 500 && !clock.HasBeatData(); i++) { System.Threading.Thread.Sleep(10); UnityHost.Step(1); }
		UnityHost.Step(45);

		Assert.Equal(1f, clock.GetMIRProgress());
		Assert.InRange(clock.GetMIRData().bpm, 99f, 101f);
		// At 100 bpm a beat lasts 0.6 s, and 0.3 s past beat 5 is beat 5.5.
		Assert.InRange(clock.GetSecsFromBeat(4) - clock.GetSecsFromBeat(3), 0.59f, 0.61f);
		Assert.InRange(clock.GetBeatFromSecs(clock.GetSecsFromBeat(5) + 0.3f), 5.49f, 5.51f);
		Assert.InRange(clock.elapsedSecs, Player.GetSongTime() - 0.05f, Player.GetSongTime() + 0.05f);
		Assert.Equal(Mathf.FloorToInt(clock.GetBeatFromSecs(clock.elapsedSecs)), clock.curBeat);
		AnimatorStateInfo speaker = UnityHost.FindPath("CoffeeShop/Speaker").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
		// The speaker's animation repeats every four beats: its normalized time is the fraction of
		// elapsedBeats / 4, e.g. 9 beats gives 0.25.
		Assert.Equal(clock.elapsedBeats / 4f % 1f, speaker.normalizedTime, 4);

		// The next song is the 1 s one, which must put the analysis in its error state with no
		// beat data.
		Player.NextSong();
		for (int i = 0; i < 500 && !clock.IsMIRInErrorState(); i++) { System.Threading.Thread.Sleep(10); UnityHost.Step(1); }
		Assert.True(clock.IsMIRInErrorState());
		Assert.False(clock.HasBeatData());
	}
}
