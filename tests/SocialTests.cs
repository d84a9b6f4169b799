using System.IO;
using System.Linq;
using ChartboostSDK;
using Prime31;
using UnityEngine;
using Xunit;

// Social, store and services: Play Games and achievements, Facebook, Twitter, the photo booth and share screen, the
// in-app store and exchange, the ad input blocker and help, from the start against the stand-in server and plugins.
public class SocialTests : GameTest {
	static string SceneType { get { return SceneMgr.Instance.currentSceneType; } }
	static ShareScreenshotUI Share { get { return HUDMgr.Instance.socialShareUI; } }

	/// <summary>
	/// Until steps up to 900 frames and asserts, so a path that never appears fails here.
	/// </summary>
	static GameObject Find(string path) {
		Until(() => UnityHost.FindPath(path) != null);
		return UnityHost.FindPath(path);
	}

	/// <summary>
	/// No frame is stepped after the tap; callers wait through Find or Until instead.
	/// </summary>
	static void Tap(string path) { UnityHost.Tap(Find(path)); }

	/// <summary>
	/// Includes inactive, queued toasts, so a toast waiting its turn counts too.
	/// </summary>
	static string[] Toasts() {
		return HUDMgr.Instance.toastRoot.GetComponentsInChildren<ToastUI>(true).Select(t => t.text.text).ToArray();
	}

	// The player taps Play on the title and the game goes on to its start scene.
	void Play() {
		// After a Restart the server is still set, so only the title's Play button is tapped
		// again.
		if (server == null) {
			StartServer();
			Start();
		}
		Tap("Title/UIRoot/PlayButton");
		Until(() => SceneType != "title");
	}

	// A photo taken (the photo booth's shutter calls this) and captioned on the share screen.
	static void PhotoWithCaption(string caption) {
		HUDMgr.Instance.TakeAPhoto();
		Find("HUDMgr/SocialShareUI/Root");
		Share.TextInputUI.value = caption;
	}

	[Fact]
	public void J88_PlayGamesSignsInUnlessDisabledSignOutEndsTheSessionAndAnotherAccountRestarts() {
		// With the flag set, the start does not sign in to Play Games until the achievement button
		// is tapped.
		PlayerPrefs.SetInt("game_services_disabled", 1);
		StartServer();
		Start();
		Find("Title/AchievementButton");
		UnityHost.Step(5);
		Assert.False(GameServicesMgr.Instance.IsLoggedIn());
		Tap("Title/AchievementButton");
		// The tap signs in and clears the disabled flag; the game's own session then follows once
		// Play is tapped.
		Until(() => GameServicesMgr.Instance.IsLoggedIn());
		Assert.False(GameServicesMgr.Instance.IsAutoLogInDisabled());
		Play();
		Until(() => DingoMgr.Instance.IsAuthenticated());

		// Logging out ends the game's session and turns automatic sign-in off again.
		GameServicesMgr.Instance.LogOut();
		Assert.False(DingoMgr.Instance.IsAuthenticated());
		Assert.True(GameServicesMgr.Instance.IsAutoLogInDisabled());

		GameServicesMgr before = GameServicesMgr.Instance;
		PlayGameServices.TestUseAccount("g-other");
		GameServicesMgr.Instance.EnsureLoggedIn(true);
		// Signing in with another account replaces the manager object, so the wait compares
		// instances; the game then returns to the title, signed in.
		Until(() => GameServicesMgr.Instance != before);
		UnityHost.Step(2);
		Assert.Equal("title", SceneType);
		Assert.True(GameServicesMgr.Instance.IsLoggedIn());
	}

	[Fact]
	public void J89_AnAchievementIsToastedOnceAndAFailedSendStaysPendingUntilTheNextSignIn() {
		Play();
		GameServicesMgr.Instance.LogOut();
		// Logged out, the award is still toasted once, but its send fails and it stays pending
		// after 60 frames.
		AchievementMgr.Instance.AwardAchievement("first_photo");
		UnityHost.Step(1);
		Assert.Single(Toasts(), "Achievement unlocked: Say cheese");
		UnityHost.Step(60);
		Assert.Equal(new[] { "first_photo" }, Profile.GetPendingAchievements());

		// The toast has ended with its clip, and the resend makes no other.
		GameServicesMgr.Instance.EnsureLoggedIn(true);
		// Signing in again sends the pending award, which empties the list.
		Until(() => Profile.GetPendingAchievements().Count == 0);
		Assert.Empty(Toasts());
	}

	[Fact]
	public void J90_FacebookPostsThePhotoSendsTheIdAndFriendsAndSharingCanBeTurnedOff() {
		Play();
		PhotoWithCaption("Look");
		Tap("HUDMgr/SocialShareUI/Root/FacebookButton");
		Tap("HUDMgr/SocialShareUI/Root/SubmitButton");
		// The flag is set only once the post has completed.
		Until(() => Profile.GetValue("shared_a_photo_facebook", false));
		Assert.Contains("Posted to Facebook", Toasts());
		Assert.True(Find("HUDMgr/SocialShareUI/Root/SubmittedCheck").activeSelf);

		FacebookCombo.TestAddFriend("fb-ann");
		// The friend and the sharing switch take effect from the next start, which is why the game
		// restarts here.
		server.Config = "(global (disable_social_sharing 1))";
		Restart();
		Play();
		// The config request carries the friend's id, and some request carries the Facebook user
		// id.
		Until(() => server.Requests.Any(r => r.Path.EndsWith("/remoteconfig/getconfig/") && r.Body.Contains("fb-ann")));
		Assert.Contains(server.Requests, r => r.Body != null && r.Body.Contains("facebook_user_id"));
		Profile.SetValue("shared_a_photo_facebook", false);
		// With sharing turned off the post still reports success, but the shared flag stays unset.
		BeatniksFacebookMgr.Instance.PostImage(new byte[8], "Off");
		Assert.Equal(BeatniksFacebookMgr.RequestState.RequestSuccessful, BeatniksFacebookMgr.Instance.GetRequestState());
		UnityHost.Step(5);
		Assert.False(Profile.GetValue("shared_a_photo_facebook", false));
	}

	[Fact]
	public void J91_TwitterSignsInAndPostsThePhotoWithItsCaption() {
		Play();
		string posted = null;
		// The result text holds the caption with the hashtag added; sign-in happens as part of the
		// post.
		BeatniksTwitterMgr.Instance.AddOnPostSuccessCallback(result => posted = result.ToString());
		PhotoWithCaption("Hello");
		Tap("HUDMgr/SocialShareUI/Root/TwitterButton");
		Tap("HUDMgr/SocialShareUI/Root/SubmitButton");
		Until(() => posted != null);
		Assert.Contains("Hello #BeatNiks", posted);
		Assert.True(BeatniksTwitterMgr.Instance.IsLoggedIn());
		Assert.True(Profile.GetValue("shared_a_photo_twitter", false));
		Assert.Contains("Posted to Twitter", Toasts());
	}

	[Fact]
	public void J92_ThePhotoBoothTakesAPhotoThatIsSavedToTheGallery() {
		Play();
		SceneMgr.Instance.GoToScene("coffee_shop");
		Tap("CoffeeShop/PhotoboothButton");
		Until(() => UnityHost.FindPath("Photobooth/PhotoButton") != null);
		UnityHost.Step(1);
		// The camera-switch button is absent one frame after the booth's photo button appears.
		Assert.Null(UnityHost.FindPath("Photobooth/SwitchCameraButton"));
		Tap("Photobooth/PhotoButton");
		Find("HUDMgr/SocialShareUI/Root");
		// The captured photo is as wide as the screen.
		Assert.Equal(Screen.width, Share.ScreenshotHolder.mainTexture.width);
		Assert.Equal("photobooth", Profile.GetValue("photo_location", ""));

		// Each save adds one gallery file, so the second is numbered 2 and the photo count reaches
		// 2.
		Tap("HUDMgr/SocialShareUI/Root/SaveButton");
		Tap("HUDMgr/SocialShareUI/Root/SaveButton");
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Gallery", "BeatniksPhoto2.png")));
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "screencap.png")));
		Assert.Equal(2, Profile.GetValue("number_of_photos", 0));
		Assert.Contains("Saved to your photos", Toasts());
	}

	[Fact]
	public void J93_AStorePurchaseGrantsOnlyWhenPaidOnceAndAnExchangeSpendsPremiumCurrency() {
		Play();
		InventoryMgr inventory = InventoryMgr.Instance;
		int premium = inventory.GetPremiumCurrency(), currency = inventory.GetCurrency();
		HUDMgr.Instance.OnAddCurrencyPressed();
		// The store opens only once the product list has come back; its first product is shown
		// first.
		Until(() => BeatniksIAPMgr.Instance.GetRequestState() == BeatniksIAPMgr.RequestState.RequestSuccessful);
		Assert.Equal("10 Beatbucks", Find("HUDMgr/StoreUI/Title").GetComponent<UILabel>().text);

		// Unpaid: the store's message, nothing granted.
		Tap("HUDMgr/StoreUI/BuyButton");
		Assert.Equal("Purchase failed", Find("HUDMgr/DialogRoot/NegativeDialog/Title/TitleText").GetComponent<UILabel>().text);
		Assert.Equal(premium, inventory.GetPremiumCurrency());
		Tap("HUDMgr/DialogRoot/NegativeDialog/CloseButton");

		// The hook marks the next purchase of that product as paid, so this buy grants the 10.
		GoogleIAB.TestCompletePurchase("beatbucks_small");
		Tap("HUDMgr/StoreUI/BuyButton");
		Until(() => inventory.GetPremiumCurrency() == premium + 10);

		// A kept item: outfit and furniture once; paying again is refused as already owned.
		Tap("HUDMgr/StoreUI/NextButton");
		Tap("HUDMgr/StoreUI/NextButton");
		GoogleIAB.TestCompletePurchase("parisian_set");
		Tap("HUDMgr/StoreUI/BuyButton");
		Until(() => inventory.HasOutfit("parisian"));
		Assert.True(inventory.HasFurniture("wall", "poster") && Profile.OwnsIAP("parisian_set"));
		// A kept item paid for again is refused, which leaves the request in the error state.
		GoogleIAB.TestCompletePurchase("parisian_set");
		Tap("HUDMgr/StoreUI/BuyButton");
		Until(() => BeatniksIAPMgr.Instance.GetRequestState() == BeatniksIAPMgr.RequestState.Error);

		Tap("HUDMgr/StoreUI/NextButton");
		// The exchange spends 5 of the 10 premium currency for 250 coins, and the result survives
		// a restart.
		Tap("HUDMgr/StoreUI/BuyButton");
		Assert.Equal(premium + 5, inventory.GetPremiumCurrency());
		Assert.Equal(currency + 250, inventory.GetCurrency());
		Restart();
		Play();
		Assert.Equal(premium + 5, InventoryMgr.Instance.GetPremiumCurrency());
	}

	[Fact]
	public void J94_TheInputBlockerHoldsInputWhileAnAdShowsAndTheBillboardShowsWhileOneIsReady() {
		Play();
		ChartboostInputBlocker blocker = HUDMgr.Instance.adInputBlocker;
		// The city's billboard shows its art while an ad is ready; the network has no next one.
		SceneMgr.Instance.GoToScene("city");
		Find("City/Billboard/BillboardArt");
		// The network has no next video, so once this one ends the billboard has no ad to show.
		Chartboost.TestNoRewardedVideo(CBLocation.Default);
		BeatniksChartboostMgr.Instance.ShowVideoInterstitial();
		Assert.True(blocker.gameObject.activeSelf && BeatniksChartboostMgr.Instance.IsImpressionVisible());
		// While the ad shows, the blocker's focusable is on top of the focus stack; it leaves the
		// top when the ad ends.
		Assert.Same(blocker.focusable, FocusMgr.Instance.GetTopFocusable());
		Until(() => !blocker.gameObject.activeSelf);
		Assert.NotSame(blocker.focusable, FocusMgr.Instance.GetTopFocusable());
		UnityHost.Step(1);
		Assert.Null(UnityHost.FindPath("City/Billboard/BillboardArt"));

		// With no ad to show, the blocker lifts at once.
		BeatniksChartboostMgr.Instance.ShowVideoInterstitial();
		Assert.True(blocker.gameObject.activeSelf);
		UnityHost.Step(1);
		Assert.False(blocker.gameObject.activeSelf);
	}

	[Fact]
	public void J95_TheDialogHelpButtonShowsTheFAQsAndTheMusicPlayerItsSections() {
		Start();
		UnityHost.Step(2);
		HUDMgr.Instance.CreateGenericDialog(HUDMgr.Instance.GetNegativeDialogPrefab());
		// The help button opens all the FAQs and leaves the dialog in place.
		Tap("HUDMgr/DialogRoot/NegativeDialog/HelpButton");
		Assert.Equal(Helpshift.FAQScreen.AllFAQs, Helpshift.LastScreen);
		Assert.NotNull(UnityHost.FindPath("HUDMgr/DialogRoot/NegativeDialog"));

		// The music player's troubleshoot opens a single FAQ by its id.
		HUDMgr.Instance.musicPlayerUI.HelpshiftTroubleshoot();
		Assert.Equal(Helpshift.FAQScreen.SingleFAQ, Helpshift.LastScreen);
		Assert.Equal("41", Helpshift.LastId);
	}
}
