using System;
using System.Linq;
using UnityEngine;

// Music: the music player screen and its HUD button, the audio sources of AudioMgr, the genre reward popup, the
// song-count gate of the song quiz, the background audio of the scenes that play it, and the pet's theme song at home.
public static partial class Program {
	// Background and ambient clips (OTA "audio") of the scenes, as their scene files name them.
	static readonly string[][] sceneAudio = {
		new[] { "city", "city_bgm", "city_ambient" },
		new[] { "coffee_shop", "coffee_shop_bgm", "coffee_shop_ambient" },
		new[] { "food_store", "food_store_bgm", string.Empty },
	};

	static partial void AddMusicScenes() {
		foreach (string[] audio in sceneAudio) {
			string bgm = audio[1], ambient = audio[2];
			ExtendScene(audio[0], root => {
				Scene scene = root.GetComponent<Scene>();
				scene.bgmName = bgm;
				scene.ambientName = ambient;
			});
		}
		// The coffee shop's speaker pulses once a bar of the playing song.
		ExtendScene("coffee_shop", root => Placeholder<Animator>("Speaker", root.transform, a => a.gameObject.AddComponent<BeatTimeScrubber>().animName = "speaker_pulse"));
		// The pet's theme song: a track for its personality, body and colour ("initial_determination").
		ExtendScene("apartment", root => Placeholder<BeatnikSongPlayer>("ThemeSong", root.transform, s => {
			s.personalityTrack = "personality";
			s.bodyTrack = "body";
			s.colorTrack = "color";
			s.trackNames = new[] { "personality", "body", "color" };
			s.trackSources = s.trackNames.Select(n => Placeholder<AudioSource>(n, s.transform)).ToArray();
		}));
	}

	// Adds to a scene's builder (another area's, when it has one) instead of replacing it.
	static void ExtendScene(string type, Action<GameObject> more) {
		Action<GameObject> before;
		sceneBuilders.TryGetValue(type, out before);
		sceneBuilders[type] = root => {
			if (before != null) before(root);
			more(root);
		};
	}

	static partial void SetUpMusicHud(HUDMgr hud) {
		Transform t = hud.transform;
		// AudioMgr's two sources, children of its object in the main scene.
		AudioMgr audio = Singleton<AudioMgr>();
		audio.bgmSource = Placeholder<AudioSource>("BGM", audio.transform);
		audio.ambientSource = Placeholder<AudioSource>("Ambient", audio.transform);

		hud.musicPlayerUI = MusicPlayerScreen(t);
		Placeholder<MusicPlayerButtonUI>("MusicPlayerButton", t, b => {
			b.musicPlayingEffect = Blank("Playing", b.transform, false);
			b.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(hud, "OpenMusicPlayer"));
		});

		// The genre reward popup lives on SharedResources, which other areas may have made already.
		SharedResources shared = hud.GetComponentsInChildren<SharedResources>(true).FirstOrDefault()
			?? Placeholder<SharedResources>("SharedResources", t);
		shared.genreRewardPopup = DialogPrefab("GenreRewardPopup", t);

		// The song quiz needs a library to quiz on.
		Placeholder<SongCountSceneBlocker>("WhatThatSongBlocker", t, b => b.blockedScene = "whatthatsong");
	}

	// The music player screen, inactive until opened: the player tab (song and playlist lists, search, filters, now
	// playing, controls) and the passive listening tab (Facebook and help), their tab toggles and the close button.
	static NewMusicPlayerUI MusicPlayerScreen(Transform parent) {
		NewMusicPlayerUI ui = Blank("MusicPlayerUI", parent, false).AddComponent<NewMusicPlayerUI>();
		Transform root = ui.transform;
		ui.gameObject.AddComponent<UIPanel>();
		ui.gameObject.AddComponent<Focusable>().layer = 10;
		ui.PlayerToggle = ToggleTo("PlayerTabToggle", root, 11, ui, "OnActiveTabChanged");
		ui.PassiveListeningToggle = ToggleTo("ListeningTabToggle", root, 11, ui, "OnActiveTabChanged");
		Button("CloseButton", root, ui, "CancelButtonPressed").AddComponent<CloseButton>();
		ui.PlayerTab = Blank("PlayerTab", root);
		Transform t = ui.PlayerTab.transform;
		ui.LocalSongPopulator = ListOf<SongListItem>("Songs", "SongRow", t, (row, bars) => {
			row.playingBars = bars;
			row.TitleLabel = ClippedLabel("Title", row.transform);
			row.ArtistLabel = ClippedLabel("Artist", row.transform);
		});
		ui.SongTable = ui.LocalSongPopulator.table;
		ui.LocalPlaylistPopulator = ListOf<PlaylistListItem>("Playlists", "PlaylistRow", t, (row, bars) => {
			row.playingBars = bars;
			row.NameLabel = ClippedLabel("Name", row.transform);
			row.SongCountLabel = ClippedLabel("SongCount", row.transform);
		});
		ui.PlaylistTable = ui.LocalPlaylistPopulator.table;
		ui.scrollViewDrag = Placeholder<UIDragScrollView>("ScrollDrag", t);

		ui.ListeningTab = Blank("ListeningTab", root, false);
		Transform l = ui.ListeningTab.transform;
		ui.facebookConnect = Blank("FacebookConnect", l);
		ui.facebookConnected = Blank("FacebookConnected", l);
		ui.facebookDisconnected = Blank("FacebookDisconnected", l);
		ui.facebookScraping = Placeholder<UIToggle>("FacebookScraping", l);
		ui.helpshiftSetup = Button("HelpshiftSetup", l, ui, "HelpshiftSetUp");
		ui.helpshiftTroubleshooting = Button("HelpshiftTroubleshooting", l, ui, "HelpshiftTroubleshoot");
		ui.spokesmonsterConnected = Blank("SpokesmonsterConnected", l);
		ui.spokesmonsterDisconnected = Blank("SpokesmonsterDisconnected", l);

		ui.MessageTextHeader = Placeholder<UILabel>("MessageHeader", t).gameObject.AddComponent<TextTokenNGUILabel>();
		ui.MessageTextBody = Placeholder<UILabel>("MessageBody", t).gameObject.AddComponent<TextTokenNGUILabel>();
		ui.noPlaylistsHeader = "musicplayer_no_playlists_header";
		ui.noPlaylistsBody = "musicplayer_no_playlists_body";
		ui.noSearchResultsHeader = "musicplayer_no_results_header";
		ui.noSearchResultsBody = "musicplayer_no_results_body";

		ui.PlaylistToggle = ToggleTo("PlaylistsFilter", t, 12, ui, "OnSongFilterChanged");
		ui.ByTitleToggle = ToggleTo("ByTitleFilter", t, 12, ui, "OnSongFilterChanged");
		ui.ByArtistToggle = ToggleTo("ByArtistFilter", t, 12, ui, "OnSongFilterChanged");
		ui.InputField = Placeholder<UIInput>("Search", t, i => i.onChange.Add(new EventDelegate(ui, "OnSearchFieldChanged")));
		ui.SearchClearButton = Button("SearchClear", t, ui, "ClearSearchText").GetComponent<UIButton>();

		ui.NowPlayingSongTitle = Placeholder<UILabel>("NowPlayingTitle", t, label => label.gameObject.AddComponent<UITextScroll>());
		ui.NowPlayingArtistTitle = Placeholder<UILabel>("NowPlayingArtist", t, label => label.gameObject.AddComponent<UITextScroll>());
		ui.PlayButton = ControlButton("PlayButton", t, ui, "OnPlayButtonPressed");
		ui.PlayWidget = Placeholder<UISprite>("Play", ui.PlayButton.transform);
		ui.PauseWidget = Placeholder<UISprite>("Pause", ui.PlayButton.transform);
		ui.NextButton = ControlButton("NextButton", t, ui, "OnSkipForwardPressed");
		ui.PrevButton = ControlButton("PrevButton", t, ui, "OnSkipBackPressed");
		ui.ShuffleToggle = ToggleTo("Shuffle", t, 0, ui, "OnShuffleStateChanged");
		return ui;
	}

	// An infinite list and its table, with an inactive row prefab whose copies it fills.
	static InfiniteListPopulator ListOf<T>(string name, string rowName, Transform parent, Action<T, Animator> row) where T : InfiniteItemBehavior {
		return Placeholder<InfiniteListPopulator>(name, parent, list => {
			list.table = Placeholder<UITable>("Table", list.transform);
			list.itemPrefab = Prefab<UIToggle>(rowName, list.transform, toggle => {
				toggle.group = 13;
				T item = toggle.gameObject.AddComponent<T>();
				toggle.gameObject.AddComponent<BoxCollider>();
				// Its own panel: the labels' clipping finds it as soon as a copy wakes, before the list adopts it.
				toggle.gameObject.AddComponent<UIPanel>();
				row(item, Placeholder<Animator>("PlayingBars", toggle.transform));
			}).gameObject;
		});
	}

	static UILabel ClippedLabel(string name, Transform parent) {
		return Placeholder<UILabel>(name, parent, label => label.gameObject.AddComponent<UITextClip>());
	}

	static UIToggle ToggleTo(string name, Transform parent, int group, MonoBehaviour target, string method) {
		return Placeholder<UIToggle>(name, parent, toggle => {
			toggle.group = group;
			toggle.onChange.Add(new EventDelegate(target, method));
		});
	}

	static UIButton ControlButton(string name, Transform parent, MonoBehaviour target, string method) {
		UIButton button = Button(name, parent, target, method).GetComponent<UIButton>();
		button.gameObject.AddComponent<BoxCollider>();
		return button;
	}
}
