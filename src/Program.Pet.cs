/*
 * Registers the builders for four pet scenes and fills the HUD's pet parts: the conversation
 * bubble, the happiness, fullness and cleanliness meters, the pet prefab on SharedResources, and
 * the narrator's PopupMgr. SharedResources and PopupMgr are looked up among the HUD's children,
 * inactive ones included, before anything new is made, so objects another area set up are reused.
 * Several helpers are shared by the builders. PetScene places the pet and the camera for the
 * apartment and the bathroom, and PopupPrefab adds the common title and description before each
 * popup's own setup. ChoiceRow builds the creator's toggle-grouped buttons, and Wire hangs a
 * handler on a new or existing UIButton.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

// The pet's scenes (the creator, the apartment, the bathroom, the furniture room), the HUD's speech bubble and need
// meters, SharedResources' pet prefab, and the narrator's PopupMgr with its popup prefabs (both under the HUD).
// A prefab here is an active object under an inactive "Prefabs" holder: it never wakes itself, and Instantiate
// copies it active, as Unity instantiates a prefab asset.
public static partial class Program {
	/// <summary>
	/// The keys are scene names, each mapped to the builder that fills that scene's root.
	/// </summary>
	static partial void AddPetScenes() {
		sceneBuilders["beatnik_creator"] = BuildCreator;
		sceneBuilders["apartment"] = BuildApartment;
		sceneBuilders["bathroom"] = BuildBathroom;
		sceneBuilders["furniture"] = BuildFurnitureRoom;
	}

	static partial void SetUpPetHud(HUDMgr hud) {
		Transform t = hud.transform;
		// The puff the pet's animator makes on the dirty_beatnik_puff event, a prefab under Resources.
		UnityHost.AddResourcesPrefab("Prefabs/beatnik_dirty_puff");
		// Tapping the bubble opens the pet's line; tapping it again once typed closes it.
		hud.conversationBubble = Placeholder<ConversationBubble>("ConversationBubble", t, b => {
			b.speechBubbleText = Placeholder<UILabel>("Text", b.transform);
			UIButton button = b.gameObject.AddComponent<UIButton>();
			button.onClick.Add(new EventDelegate(b, "DoSpeak"));
			// Both delegates are in the same onClick list, so every click runs DoSpeak first and
			// then Dismiss.
			button.onClick.Add(new EventDelegate(b, "Dismiss"));
		}).gameObject;
		// The bubble starts inactive once its setup is done.
		hud.conversationBubble.SetActive(false);
		// The need meters stay hidden until their HUD unlock (a tutorial reward).
		NeedMeter(hud.happinessMeter, "hud_happiness");
		// The happiness meter gets only the base NeedMeter, a UISlider and a BoredomMeter. It has
		// none of the PetcareMeterUI parts that the other two meters get.
		hud.happinessMeter.gameObject.AddComponent<UISlider>();
		hud.happinessMeter.gameObject.AddComponent<BoredomMeter>();
		// The type argument picks the getter component, FullnessGetter or CleanlinessGetter. The
		// last argument is the AnimName that PetcareMeterUI is given.
		NeedMeter<FullnessGetter>(hud.fullnessMeter, "hud_fullness", "fullness");
		NeedMeter<CleanlinessGetter>(hud.cleanlinessMeter, "hud_cleanliness", "cleanliness");
		// SharedResources may have been made by another area already; the pet prefab is BeatnikMgr's.
		SharedResources shared = hud.GetComponentsInChildren<SharedResources>(true).FirstOrDefault()
			?? Placeholder<SharedResources>("SharedResources", t);
		// The pet is built inside a new inactive PetPrefabs holder under SharedResources.
		shared.beatnikPrefab = PetPrefab(Blank("PetPrefabs", shared.transform, false).transform);
		// The popups are made only when no PopupMgr exists under the HUD, inactive ones included,
		// so an existing one is not duplicated.
		if (hud.GetComponentsInChildren<PopupMgr>(true).Length == 0) NarratorPopups(t);
		// The back key takes the player back to the last scene (while no dialog or screen above the HUD holds focus).
		Blank("BackButton", t).AddComponent<BackButton>();
	}

	static void NeedMeter(Unlockable meter, string unlockName) {
		meter.unlockName = unlockName;
		// The GenericUnlockable is given an empty components array.
		meter.gameObject.AddComponent<GenericUnlockable>().components = new MonoBehaviour[0];
	}

	static void NeedMeter<T>(Unlockable meter, string unlockName, string animName) where T : PetcareGetter {
		// The shared part runs first, setting unlockName and the GenericUnlockable, before the
		// meter parts are added.
		NeedMeter(meter, unlockName);
		GameObject go = meter.gameObject;
		go.AddComponent<T>();
		go.AddComponent<Animator>();
		PetcareMeterUI ui = go.AddComponent<PetcareMeterUI>();
		ui.AnimName = animName;
		ui.uiSlider = Placeholder<UISlider>("Bar", go.transform);
		// Empty, Full and Buff start inactive, and only Default starts active.
		ui.empty = Blank("Empty", go.transform, false);
		ui.full = Blank("Full", go.transform, false);
		ui.def = Blank("Default", go.transform);
		ui.buff = Blank("Buff", go.transform, false);
		// Tapping the meter calls GoToScene on its PetcareMeterUI.
		go.AddComponent<UIButton>().onClick.Add(new EventDelegate(ui, "GoToScene"));
	}

	// The pet: its part meshes (the "body_config" mesh names), bones, animator, voice, speech and touch.
	static GameObject PetPrefab(Transform prefabs) {
		GameObject pet = Blank("Beatnik", prefabs);
		Transform t = pet.transform;
		pet.AddComponent<Animator>();
		pet.AddComponent<AudioSource>();
		pet.AddComponent<BoxCollider>();
		// These child names matter: Eyes and Mouth are looked up by name further down.
		foreach (string mesh in new[] { "Body_blob", "Body_tall", "Eyes", "Mouth", "Forehead", "Arms", "LegL", "LegR" })
			Placeholder<MeshRenderer>(mesh, t);
		Beatnik beatnik = pet.AddComponent<Beatnik>();
		beatnik.conversationBubbleParent = Blank("BubbleAnchor", t).transform;
		beatnik.boneCogDFM = Blank("Cog", t).transform;
		beatnik.beatnikSpine = new[] { Blank("Spine", t).transform };
		// The spine is a one-element array, and its single bone sits one unit above the pet's
		// origin.
		beatnik.beatnikSpine[0].localPosition = new Vector3(0f, 1f, 0f);
		BeatnikAnimator animator = pet.AddComponent<BeatnikAnimator>();
		// Each clip list holds one state named for the list ("poke", "walk"...).
		foreach (FieldInfo f in typeof(BeatnikAnimator).GetFields())
			if (f.FieldType == typeof(string[])) f.SetValue(animator, new[] { f.Name });
		// The two idle pools use the same personalities, cheery and grumpy, as the creator's
		// personality row.
		animator.idle = new BeatnikAnimator.PersonalityAnimPoolSet { pools = new[] { IdlePool("cheery"), IdlePool("grumpy") } };
		animator.evolutionIdle = new BeatnikAnimator.BodyPartAnimPoolSet { pools = new BeatnikAnimator.BodyPartAnimPool[0] };
		animator.evolutionCelebrate = new BeatnikAnimator.BodyPartAnimPoolSet { pools = new BeatnikAnimator.BodyPartAnimPool[0] };
		animator.eyeBone = Blank("EyeBone", t).transform;
		animator.expressionBone = Blank("ExpressionBone", t).transform;
		animator.stomachBone = Blank("StomachBone", t).transform;
		animator.headBone = Blank("HeadBone", t).transform;
		animator.mouthBone = Blank("MouthBone", t).transform;
		animator.hungryLocation = Blank("HungryLocation", animator.headBone).transform;
		// Find looks up the Eyes and Mouth children made above. If either name changes, Find
		// returns null and reading renderer fails.
		animator.eyeMeshes = new Renderer[] { t.Find("Eyes").renderer };
		animator.mouthMesh = t.Find("Mouth").renderer;
		// These three objects are made under the Prefabs holder, as siblings of the pet rather
		// than its children. Instantiating the pet therefore does not copy them, and a copy's
		// fields still point at these objects.
		animator.tummyRumbles = Placeholder<ParticleSystem>("TummyRumbles", prefabs);
		animator.stinkyLines = Placeholder<ParticleSystem>("StinkyLines", prefabs);
		animator.hungryIndicator = Blank("HungryIndicator", prefabs);
		pet.AddComponent<BeatnikAnimationController>();
		pet.AddComponent<BeatnikConversationTriggers>();
		// A voice clip for a poke in each personality, and a burp when gassy.
		BeatnikAudioReactions voice = pet.AddComponent<BeatnikAudioReactions>();
		// There is one poke reaction. The burp special case also triggers in the kPoking state.
		voice.Reactions = new[] { Reaction(BeatnikAnimationController.AnimationState.kPoking, "poke") };
		voice.SpecialReactions = new[] { new BeatnikAudioReactions.SpecialCaseReactionEntry {
			TriggerName = "burp", reactionEntries = new[] { Reaction(BeatnikAnimationController.AnimationState.kPoking, "burp") } } };
		return pet;
	}

	static BeatnikAnimator.PersonalityAnimPool IdlePool(string personality) {
		return new BeatnikAnimator.PersonalityAnimPool {
			personality = personality, lowAnims = new[] { "idle_low" }, mediumAnims = new[] { "idle_medium" },
			highAnims = new[] { "idle_high" }, interruptAnims = new[] { "idle_interrupt" }, mediumAndHigherInterruptAnims = new string[0],
		};
	}

	static BeatnikAudioReactions.ReactionEntry Reaction(BeatnikAnimationController.AnimationState state, string clip) {
		// Each personality gets one clip, named for example "poke_cheery". Each clip is 22050
		// samples at 44100 Hz, which is half a second of mono audio.
		Func<string, BeatnikAudioReactions.AudioPerPersonality> voice = p => new BeatnikAudioReactions.AudioPerPersonality {
			personality = p, audioClips = new[] { AudioClip.Create(clip + "_" + p, 22050, 1, 44100, false) } };
		return new BeatnikAudioReactions.ReactionEntry { TriggerState = state, audioPerPersonality = new[] { voice("cheery"), voice("grumpy") } };
	}

	// The narrator's popups (text, two options, text entry), shown under PopupMgr's UIRoot.
	static void NarratorPopups(Transform hud) {
		PopupMgr mgr = Placeholder<PopupMgr>("PopupMgr", hud);
		Transform t = mgr.transform;
		mgr.uiRoot = Blank("UIRoot", t);
		mgr.uiRoot.AddComponent<BoxCollider>();
		// The UIRoot carries a BoxCollider and a Focusable on layer 5.
		mgr.uiRoot.AddComponent<Focusable>().layer = 5;
		mgr.panel = Placeholder<UIPanel>("Panel", t);
		mgr.dialogRoot = Blank("DialogRoot", t);
		Transform prefabs = Blank("Prefabs", t, false).transform;
		// The narrator's pictures, each with its hat.
		mgr.profScienceImages = Array.ConvertAll(new[] { "dr_science_papers01", "dr_science_gesture01", "dr_science_thinking01",
			"dr_science_gesture_bottom_left", "dr_science_papers_bottom_right" },
			n => Placeholder<NarratorPopup>(n, prefabs, p => p.hat = Blank("Hat", p.transform, false)).gameObject);
		mgr.profScienceAudio = new AudioClip[0];
		mgr.textPrefab = PopupPrefab<PopupText>("TextPopup", prefabs, p => { });
		// Chained assignment makes the four layout fields refer to the same GameObject as
		// textPrefab.
		mgr.centeredTextPrefab = mgr.leftTextPrefab = mgr.rightTextPrefab = mgr.centerLeftTextPrefab = mgr.textPrefab;
		mgr.optionsPrefab = PopupPrefab<PopupOptions>("OptionsPopup", prefabs, p => {
			// Button creates each option, and the option's label is the Text child of that button.
			p.leftOption = Placeholder<UILabel>("Text", Button("LeftOption", p.transform, p, "LeftOptionHit").transform);
			p.rightOption = Placeholder<UILabel>("Text", Button("RightOption", p.transform, p, "RightOptionHit").transform);
		});
		mgr.textEntryPrefab = PopupPrefab<PopupTextEntry>("TextEntryPopup", prefabs, p => {
			p.input = Placeholder<UIInput>("Input", p.transform, i => {
				i.label = Placeholder<UILabel>("Label", i.transform);
				// Every change to the input calls OnTextChanged on the popup.
				i.onChange.Add(new EventDelegate(p, "OnTextChanged"));
			});
			p.confirm = Placeholder<UILabel>("Text", Button("Confirm", p.transform, p, "ConfirmHit").transform);
		});
	}

	static GameObject PopupPrefab<T>(string name, Transform prefabs, Action<T> setup) where T : Popup {
		// The title and description are added before setup(p), so every popup type has them when
		// its own callback runs.
		return Placeholder<T>(name, prefabs, p => {
			p.title = Placeholder<UILabel>("Title", p.transform);
			p.description = Placeholder<UILabel>("Description", p.transform);
			setup(p);
		}).gameObject;
	}

	// The creator: the amoeba preview, the three theme-song tracks, the machine's animator and the choice rows.
	static void BuildCreator(GameObject root) {
		Transform t = root.transform;
		// The creator scene enables pet talk without going through PetScene.
		root.GetComponent<Scene>().canBeatniksTalk = true;
		Transform prefabs = Blank("Prefabs", t, false).transform;
		root.AddComponent<AudioSource>();
		BeatnikCreator creator = root.AddComponent<BeatnikCreator>();
		// The animator is read from the root with GetComponent rather than added, so the root must
		// already carry one.
		creator.animator = root.GetComponent<Animator>();
		creator.pickerAnimatorState = "picker";
		creator.machineAnimatorState = "machine";
		creator.matsToPaletteShade = new Renderer[0];
		creator.beatnikSpawnTrans = Blank("BeatnikSpawn", t).transform;
		creator.amoeba = Placeholder<Amoeba>("Amoeba", t, a => {
			Transform at = a.transform;
			Func<string, Renderer> part = n => Placeholder<MeshRenderer>(n, at);
			a.baseEye = part("BaseEye"); a.leftEye = part("LeftEye"); a.rightEye = part("RightEye");
			a.basePupil = part("BasePupil"); a.leftPupil = part("LeftPupil"); a.rightPupil = part("RightPupil");
			a.body = part("Body"); a.mouth = part("Mouth");
			a.parts = new[] { a.body };
			a.poof = Placeholder<ParticleSystem>("Poof", at);
			a.poof.gameObject.AddComponent<AudioSource>();
			a.sparkle = Placeholder<ParticleSystem>("Sparkle", at);
		});
		// isInteractive is set only here, not on the apartment's theme player. Each track source
		// is a child named after the track at the same index: body, color, personality.
		creator.beatnikSongPlayer = Placeholder<BeatnikSongPlayer>("SongPlayer", t, s => {
			s.isInteractive = true;
			s.bodyTrack = "body"; s.colorTrack = "color"; s.personalityTrack = "personality";
			s.trackNames = new[] { "body", "color", "personality" };
			s.trackSources = new AudioSource[3];
			for (int i = 0; i < 3; i++) s.trackSources[i] = Placeholder<AudioSource>(s.trackNames[i], s.transform);
		});
		// The selection UI is built inside the inactive Prefabs holder.
		GameObject choices = creator.selectionUI = Blank("SelectionUI", prefabs);
		// Each row uses its own toggle group (1, 2 and 3), so a choice in one row never turns off
		// a choice in another. Every row offers two choices.
		ChoiceRow(choices.transform, "BodyRow", BeatnikCreator.Category.kBody, 1, "blob", "tall");
		ChoiceRow(choices.transform, "ColorRow", BeatnikCreator.Category.kColor, 2, "sunny", "ocean");
		ChoiceRow(choices.transform, "PersonalityRow", BeatnikCreator.Category.kPersonality, 3, "cheery", "grumpy");
		Placeholder<RandomizeSelectionButton>("RandomizeButton", choices.transform, r => Wire(r.gameObject, r, "RandomizeSelections"));
		Placeholder<StartCreationButton>("CreateButton", choices.transform, s => {
			Wire(s.gameObject, s, "CreateButtonHit");
			// The DisableButton's background is a UI2DSprite on the Create button itself, not on a
			// child.
			DisableButton disable = s.gameObject.AddComponent<DisableButton>();
			disable.buttonBackground = s.gameObject.AddComponent<UI2DSprite>();
			disable.additionalSprites = new UI2DSprite[0];
			disable.additionalColliders = new Collider[0];
		});
		creator.skipButtonPrefab = Placeholder<SkipButton>("SkipButton", prefabs, s => Wire(s.gameObject, s, "SkipCutscene")).gameObject;
	}

	// A row of choices: a button each, one on at a time (a toggle group), each telling the creator its part.
	static void ChoiceRow(Transform ui, string name, BeatnikCreator.Category category, int group, params string[] choices) {
		Placeholder<CreationButtonRow>(name, ui, row => {
			row.partType = category;
			// The buttons array follows the order of the choices argument.
			row.buttons = new CreationButton[choices.Length];
			for (int i = 0; i < choices.Length; i++) {
				GameObject go = Blank(choices[i], row.transform);
				UIButton button = go.AddComponent<UIButton>();
				UIToggle toggle = go.AddComponent<UIToggle>();
				CreationButton choice = row.buttons[i] = go.AddComponent<CreationButton>();
				choice.part = category;
				choice.partName = choices[i];
				// Clicking calls Clicked, and a change of toggle state calls Toggle, both on the
				// same CreationButton.
				button.onClick.Add(new EventDelegate(choice, "Clicked"));
				toggle.group = group;
				// optionCanBeNone lets a row have none of its choices on.
				toggle.optionCanBeNone = true;
				toggle.activeSprite = Placeholder<UISprite>("Check", go.transform);
				toggle.onChange.Add(new EventDelegate(choice, "Toggle"));
			}
		});
	}

	static UIButton Wire(GameObject go, MonoBehaviour target, string method) {
		// An existing UIButton is reused and the handler is appended to its list, so calling Wire
		// twice on one object adds a second handler.
		UIButton button = go.GetComponent<UIButton>() ?? go.AddComponent<UIButton>();
		button.onClick.Add(new EventDelegate(target, method));
		return button;
	}

	// The apartment: the pet's spot, walk range, dirty spots, furniture handles and the main camera's navigator.
	static void BuildApartment(GameObject root) {
		Transform t = root.transform;
		// PetScene runs first and sets the pet's spot and the camera that the camera navigator is
		// added to.
		Scene scene = PetScene(root);
		Transform prefabs = Blank("Prefabs", t, false).transform;
		Apartment apartment = root.AddComponent<Apartment>();
		apartment.myScene = scene;
		apartment.camNav = scene.sceneCam.gameObject.AddComponent<CameraNavigator>();
		// Rect takes x, y, width and height, so navigation spans x from -10 to 10 and y from -5 to
		// 5.
		apartment.camNav.navRect = new Rect(-10f, -5f, 20f, 10f);
		apartment.scrubEffectPrefab = Placeholder<Animator>("ScrubEffect", prefabs).gameObject;
		apartment.scrubOnAnimName = "scrub_on";
		apartment.scrubOffAnimName = "scrub_off";
		// The 8 by 2 box centred at (0, 2) spans x from -4 to 4 and y from 1 to 3.
		apartment.furnitureStartingArea = Placeholder<BoxCollider>("FurnitureStartingArea", t, b => {
			b.size = new Vector3(8f, 2f, 1f);
			b.transform.position = new Vector3(0f, 2f, 0f);
		});
		apartment.furnitureXPrefab = Handle<ApartmentFurnitureX>("FurnitureX", prefabs);
		apartment.furnitureMoverPrefab = Handle<ApartmentFurnitureMover>("FurnitureMover", prefabs);
		// There are three spots at x = -4 + 4i, that is -4, 0 and 4, all at y = -3.
		apartment.allDirtySpots = new DirtySpot[3];
		for (int i = 0; i < apartment.allDirtySpots.Length; i++)
			apartment.allDirtySpots[i] = Placeholder<DirtySpot>("DirtySpot" + i, t, d => {
				d.transform.position = new Vector3(-4f + 4f * i, -3f, 0f);
				d.animator = d.gameObject.AddComponent<Animator>();
				d.animName = "dirt";
				d.cleansounds = new[] { AudioClip.Create("scrub", 22050, 1, 44100, false) };
				d.gameObject.AddComponent<AudioSource>();
				d.gameObject.AddComponent<MeshRenderer>();
				d.gameObject.AddComponent<BoxCollider>();
			});
		// DirtySpotMgr's two arrays run parallel to allDirtySpots, index for index. The next line
		// reads each spot's renderer.material, which needs the MeshRenderer added in the spot
		// setup. Unity gives each renderer its own material instance when material is read.
		root.AddComponent<DirtySpotMgr>().dirtySpots = Array.ConvertAll(apartment.allDirtySpots, d => d.gameObject);
		root.GetComponent<DirtySpotMgr>().dirtyMaterials = Array.ConvertAll(apartment.allDirtySpots, d => d.renderer.material);
		// The pet walks between world x = -8 and x = 8.
		apartment.walkingBeatnik = Placeholder<ApartmentWalkingBeatnik>("WalkingBeatnik", t, w => {
			w.leftmostPos = Blank("Leftmost", w.transform).transform;
			w.leftmostPos.position = new Vector3(-8f, 0f, 0f);
			w.rightmostPos = Blank("Rightmost", w.transform).transform;
			w.rightmostPos.position = new Vector3(8f, 0f, 0f);
		});
	}

	static GameObject Handle<T>(string name, Transform prefabs) where T : Component {
		GameObject go = Placeholder<T>(name, prefabs).gameObject;
		// Each furniture handle gets a 0.5-unit BoxCollider and a ButtonBounce.
		go.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
		go.AddComponent<ButtonBounce>();
		return go;
	}

	// A scene the pet stands and talks in, filmed by the main camera.
	static Scene PetScene(GameObject root) {
		// The root must already carry a Scene with a sceneCam.
		Scene scene = root.GetComponent<Scene>();
		scene.canBeatniksTalk = true;
		scene.beatnikTrans = Blank("BeatnikSpot", root.transform).transform;
		// The pet's spot is at (-7, -2), and the camera sits at z = -10 facing the origin.
		scene.beatnikTrans.position = new Vector3(-7f, -2f, 0f);
		scene.sceneCam.tag = "MainCamera";
		scene.sceneCam.transform.position = new Vector3(0f, 0f, -10f);
		return scene;
	}

	// The bathroom: the tub, the shower, suds and the brush that follows the finger.
	static void BuildBathroom(GameObject root) {
		Transform t = root.transform;
		Scene scene = PetScene(root);
		Transform prefabs = Blank("Prefabs", t, false).transform;
		Bathroom bathroom = root.AddComponent<Bathroom>();
		bathroom.myScene = scene;
		bathroom.scrubEffectPrefab = Placeholder<ParticleSystem>("Suds", prefabs, p => p.gameObject.AddComponent<Animator>()).gameObject;
		bathroom.scrubOnAnimName = "scrub_on";
		bathroom.scrubOffAnimName = "scrub_off";
		// There are two tints, one for dirty and one for half dirty.
		bathroom.dirtyColor = new Color(0.4f, 0.3f, 0.2f);
		bathroom.halfDirtyColor = new Color(0.7f, 0.65f, 0.6f);
		bathroom.shower = Placeholder<Animator>("Shower", t);
		bathroom.showerAudio = bathroom.shower.gameObject.AddComponent<AudioSource>();
		// Each brush clip is 22050 samples at 44100 Hz, which is half a second.
		bathroom.dryBrush = AudioClip.Create("brush_dry", 22050, 1, 44100, false);
		bathroom.wetBrush = AudioClip.Create("brush_wet", 22050, 1, 44100, false);
		bathroom.brush = Placeholder<AudioSource>("Brush", t, b => {
			b.gameObject.AddComponent<MeshRenderer>();
			Brush brush = b.gameObject.AddComponent<Brush>();
			brush.cam = scene.sceneCam;
			// BrushArea is 6 by 6 and is a child of the scene root, not of the brush, so it stays
			// in place while the brush moves.
			brush.boundingBox = Placeholder<BoxCollider2D>("BrushArea", t, box => box.size = new Vector2(6f, 6f));
		});
	}

	// The furniture room: a preview spot and the inventory of owned furniture with its add and remove buttons.
	static void BuildFurnitureRoom(GameObject root) {
		Transform t = root.transform;
		Transform prefabs = Blank("Prefabs", t, false).transform;
		FurnitureScene room = root.AddComponent<FurnitureScene>();
		room.myScene = root.GetComponent<Scene>();
		// The Wall and Floor anchors are both children of FurnitureRoot.
		room.furnitureRoot = Blank("FurnitureRoot", t).transform;
		room.furnitureTrans = Blank("Wall", room.furnitureRoot).transform;
		room.furnitureFloorTrans = Blank("Floor", room.furnitureRoot).transform;
		room.alreadyOwnedObj = Blank("AlreadyInApartment", t);
		room.uiPrefab = Placeholder<FurnitureInventoryUI>("FurnitureInventoryUI", prefabs, ui => {
			Transform u = ui.transform;
			ui.grid = Placeholder<UIGrid>("Grid", u);
			ui.tabGrid = Placeholder<UIGrid>("Tabs", u);
			// The item and tab prefabs each have a Label child. They live under the scene's
			// Prefabs holder rather than inside the inventory UI.
			ui.itemPrefab = Placeholder<UIButton>("Item", prefabs, b => Placeholder<UILabel>("Label", b.transform)).gameObject;
			ui.tabPrefab = Placeholder<UIButton>("Tab", prefabs, b => Placeholder<UILabel>("Label", b.transform)).gameObject;
			ui.addButton = Blank("AddButton", u);
			ui.removeButton = Blank("RemoveButton", u);
		}).gameObject;
	}
}
