using UnityEngine;

// The title scene: Title with the placeholders its inspector fields name (logos, the Play button, the cloud save
// choice and the download bar as prefabs), and the loading screen that Title shows while the game starts.
public static partial class Program {
	static partial void AddTitleScenes() {
		sceneBuilders["title"] = root => {
			root.AddComponent<AudioSource>();
			Title title = root.AddComponent<Title>();
			Transform t = root.transform;
			title.sceneRoot = Blank("SceneRoot", t);
			title.logos = new[] { Blank("Logo", t, false) };
			title.netWheel = Blank("NetWheel", t);
			title.titleAnimator = Placeholder<Animator>("TitleAnimator", t);
			title.titleScreenClearAnim = "title_clear";
			title.titleScreenRestoreAnim = "title_restore";
			title.uiRoot = Blank("UIRoot", t).transform;
			title.achievementButton = Button("AchievementButton", t, title, "ShowAchievements");
			title.onlineButtonPrefab = Prefab<TitleButton>("PlayButton", t,
				b => b.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(b, "Pressed"))).gameObject;
			title.cloudSaveUIPrefab = Prefab<CloudSaveUI>("CloudSaveUI", t, ui => {
				Transform u = ui.transform;
				ui.localDate = Placeholder<UILabel>("LocalDate", u);
				ui.localTime = Placeholder<UILabel>("LocalTime", u);
				ui.localDevice = Placeholder<UILabel>("LocalDevice", u);
				ui.cloudDate = Placeholder<UILabel>("CloudDate", u);
				ui.cloudTime = Placeholder<UILabel>("CloudTime", u);
				ui.cloudDevice = Placeholder<UILabel>("CloudDevice", u);
				Button("LocalButton", u, ui, "SelectLocal");
				Button("CloudButton", u, ui, "SelectCloud");
			}).gameObject;
			title.downloadingUIPrefab = Prefab<OTADownloadingUI>("DownloadingUI", t, ui => {
				ui.fillBar = Placeholder<UI2DSprite>("FillBar", ui.transform);
				ui.label = Placeholder<UILabel>("Label", ui.transform);
			}).gameObject;
		};
		// The persistent loading screen with one picture to cycle (Show cycles through them).
		sceneBuilders["loading_screen"] = root => {
			// An overlay: it takes no part in focus, so the scenes under it keep theirs.
			root.GetComponent<Scene>().usesFocusMgr = false;
			root.AddComponent<LoadingScreen>().cycledImages = new[] { Blank("Picture", root.transform, false) };
		};
	}

	// The HUD's newsfeed (a tab of the settings screen, built when the screen opens) and the remote banner, whose image
	// comes from the URL in the "global" data's banner_image_url.
	static partial void SetUpTitleHud(HUDMgr hud) {
		Placeholder<NewsfeedUI>("Newsfeed", hud.settingsUI.transform, feed => {
			feed.scrollView = Placeholder<UIScrollView>("ScrollView", feed.transform);
			feed.table = Placeholder<UITable>("Table", feed.scrollView.transform);
			feed.itemPrefab = Prefab<NewsfeedItemUI>("NewsfeedItem", feed.transform, card => {
				Transform c = card.transform;
				card.collapsedView = Placeholder<UIWidget>("Collapsed", c);
				card.collapsedDate = Placeholder<UILabel>("Date", card.collapsedView.transform);
				card.collapsedTitle = Placeholder<UILabel>("Title", card.collapsedView.transform);
				card.collapsedDescription = Placeholder<UILabel>("Description", card.collapsedView.transform);
				card.collapsedImage = Placeholder<UITexture>("Image", card.collapsedView.transform);
				card.expandedView = Placeholder<UIWidget>("Expanded", c);
				card.expandedDate = Placeholder<UILabel>("Date", card.expandedView.transform);
				card.expandedTitle = Placeholder<UILabel>("Title", card.expandedView.transform);
				card.expandedDescription = Placeholder<UILabel>("Description", card.expandedView.transform);
				card.expandedImage = Placeholder<UITexture>("Image", card.expandedView.transform);
				card.newBlinger = Blank("New", c);
				card.url = Button("URL", c, card, "ButtonClicked");
				card.urlLabel = Placeholder<UILabel>("Text", card.url.transform);
			}).gameObject;
		});
		Placeholder<DownloadedImage>("RemoteBanner", hud.transform, banner => {
			banner.gameObject.AddComponent<MeshRenderer>();
			banner.dtaTag = "banner_image_url";
		});
	}
}
