using UnityEngine;

// Social, store and services: the photo booth scene (the camera feed and its buttons), and the HUD's store, photo
// share screen, ad input blocker and the Play Games event logger.
public static partial class Program {
	static partial void AddSocialScenes() {
		// The photo booth: the live camera behind the scene, the shutter and the camera switch.
		sceneBuilders["photobooth"] = root => {
			Scene scene = root.GetComponent<Scene>();
			Transform t = root.transform;
			Photobooth booth = root.AddComponent<Photobooth>();
			booth.camTexture = Placeholder<CamTexture>("CamTexture", t, c => {
				c.gameObject.AddComponent<MeshRenderer>();
				c.myScene = scene;
				c.gameCamera = scene.sceneCam;
			});
			Placeholder<PhotoButton>("PhotoButton", t, b => b.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(b, "TakePhoto")));
			Placeholder<SwitchCameraButton>("SwitchCameraButton", t, b => b.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(b, "SwitchCamera")));
		};
	}

	static partial void SetUpSocialHud(HUDMgr hud) {
		Transform t = hud.transform;
		// The store, switched on when it opens: the shown offer's labels and icon, buy, the tab arrows and close.
		hud.storeUI = Placeholder<IAPStoreUI>("StoreUI", t, s => {
			Transform u = s.transform;
			s.titleLabel = Placeholder<UILabel>("Title", u);
			s.amountLabel = Placeholder<UILabel>("Amount", u);
			s.costLabel = Placeholder<UILabel>("Cost", u);
			s.saleLabel = Placeholder<UILabel>("Sale", u);
			s.icon = Placeholder<UITexture>("Icon", u);
			Button("BuyButton", u, s, "BuyPressed");
			Button("NextButton", u, s, "NextTab");
			Button("PreviousButton", u, s, "PreviousTab");
			Button("CloseButton", u, s, "Close").AddComponent<CloseButton>();
		});
		hud.storeUI.gameObject.SetActive(false);

		// The photo share screen, switched on by the flash of a photo: the preview, the caption, the network and
		// gallery buttons and the submit step's marks.
		hud.socialShareUI = Placeholder<ShareScreenshotUI>("SocialShareUI", t, s => {
			Transform u = s.transform;
			s.gameObject.AddComponent<Focusable>().layer = 10;
			s.gameObject.AddComponent<AudioSource>();
			s.shareAnimator = s.gameObject.AddComponent<Animator>();
			s.FadeToWhiteObj = Placeholder<UI2DSprite>("FadeToWhite", u);
			s.RootObj = Blank("Root", u, false);
			Transform r = s.RootObj.transform;
			s.ScreenshotHolder = Placeholder<UITexture>("Screenshot", r, h => h.SetDimensions(400, 400));
			s.TextInputUI = Placeholder<UIInput>("Caption", r, i => {
				i.label = i.gameObject.AddComponent<UILabel>();
				i.characterLimit = 100;
				i.onChange.Add(new EventDelegate(s, "OnMessageTextChanged"));
			});
			s.charactersRemaining = Placeholder<UILabel>("CharactersRemaining", r);
			s.useHashtag = Placeholder<UIToggle>("UseHashtag", r, h => h.startsActive = true);
			s.twitterDisable = ShareButton("TwitterButton", r, s, "TwitterButtonPressed");
			s.facebookDisable = ShareButton("FacebookButton", r, s, "FacebookButtonPressed");
			s.saveDisable = ShareButton("SaveButton", r, s, "SaveButtonPressed");
			s.submitButton = Button("SubmitButton", r, s, "SubmitButtonPressed");
			Button("BackButton", r, s, "BackButtonPressed");
			Button("CancelButton", r, s, "CancelButtonPressed").AddComponent<CloseButton>();
			s.submittedCheck = Blank("SubmittedCheck", r);
			s.failedX = Blank("FailedX", r);
			s.loadingCircle = Blank("LoadingCircle", r);
		});
		hud.socialShareUI.gameObject.SetActive(false);

		// Over everything while an ad shows.
		hud.adInputBlocker = Placeholder<ChartboostInputBlocker>("AdInputBlocker", t, b => {
			b.panel = b.gameObject.AddComponent<UIPanel>();
			b.focusable = b.gameObject.AddComponent<Focusable>();
			b.focusable.layer = 100;
		});
		hud.adInputBlocker.gameObject.SetActive(false);

		Placeholder<GooglePlayGames_Android>("GooglePlayGames", t);
	}

	// A share screen button that greys out while its request runs.
	static DisableButton ShareButton(string name, Transform parent, MonoBehaviour target, string method) {
		return Placeholder<DisableButton>(name, parent, d => {
			d.buttonBackground = d.gameObject.AddComponent<UI2DSprite>();
			d.additionalSprites = new UI2DSprite[0];
			d.additionalColliders = new Collider[0];
			d.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(target, method));
		});
	}
}
