/*
 * Runs the apartment scene for the current beatnik. It loads that beatnik's saved furniture and
 * lets the player select, drag and delete pieces. It turns the room dirty, with scrubbable spots,
 * when the beatnik's dirtiness is critical. Scene activation events set the static activeApartment
 * and choose the normal or dirty state, and Update drives camera nudging, furniture input and the
 * cleaning check each frame. A piece's position is written back into the saved data when it is
 * disengaged, and depth order is kept in sortedFurniture, renumbered after each load, selection or
 * deletion. DirtySpot instances report through SpotCleaned until the remaining count reaches zero.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

public class Apartment : MonoBehaviour {
	public Scene myScene;
	ApartmentSerializedData data;
	/// <summary>
	/// Set when this apartment's scene activates and cleared on deactivation only if it still
	/// points here; DirtySpot reports cleaning through it.
	/// </summary>
	public static Apartment activeApartment{get; private set;}
	int lastTouchCount;
	public CameraNavigator camNav;

	/// <summary>
	/// The spots the room can show; when the room turns dirty all of them are enabled, otherwise
	/// all are hidden.
	/// </summary>
	public DirtySpot[] allDirtySpots;
	bool apartmentNeedsCleaning;
	public GameObject scrubEffectPrefab;
	public string scrubOnAnimName, scrubOffAnimName;
	GameObject beatnikScrubEffect;
	Animator beatnikScrubEffectAnimator;
	public AudioClip cleansound;

	Furniture draggedFurniture;
	public BoxCollider furnitureStartingArea;
	public GameObject furnitureXPrefab;
	public GameObject furnitureMoverPrefab;
	GameObject furnitureX, furnitureMover;
	/// <summary>
	/// Set when a press lands on the delete marker; deletion happens only if the release also lands
	/// on it.
	/// </summary>
	bool removeDraggedFurniture;
	/// <summary>
	/// Fraction of the screen width, used on both axes, that counts as the edge zone for nudging
	/// the camera while dragging.
	/// </summary>
	public float scrollBorder = 0.05f;
	/// <summary>
	/// Furniture ordered back to front; each item's index in this list becomes its zOrder and sets
	/// its z position.
	/// </summary>
	List<Furniture> sortedFurniture = new List<Furniture>();
	public ApartmentWalkingBeatnik walkingBeatnik;

	/// <summary>
	/// Spots still dirty; SpotCleaned decrements it and CheckIfDoneCleaning tests it for zero.
	/// </summary>
	int numDirtySpots;
	State state;
	enum State{
		kNormal,
		kDirty,
	}

	void Start() {
		// These subscriptions are removed again in OnDestroy.
		myScene.OnSceneActivated += OnSceneActivated;
		myScene.OnSceneDeactivated += OnSceneDeactivated;

		if (SaveData.Instance) {
			// Saved apartment data is indexed by beatnik index, so an out-of-range index only logs
			// an error and the room starts with no furniture.
			if (BeatnikMgr.Instance.currentBeatnikIdx >= 0
				&& BeatnikMgr.Instance.currentBeatnikIdx < SaveData.Instance.GetPrivateData().GetApartmentDataCount())
			{
				data = SaveData.Instance.GetPrivateData().GetApartmentData(BeatnikMgr.Instance.currentBeatnikIdx);
				PopulateFromSaveData();
			}
			else{
				BeatniksDebugMgr.LogError("No apartment data found for beatnik index " + BeatnikMgr.Instance.currentBeatnikIdx);
			}
		}
		// If the scene is already current, its activation event has already passed, so the handler
		// is called directly to set activeApartment and the dirty state.
		if (SceneMgr.Instance && SceneMgr.Instance.GetCurrentScene() == myScene) {
			OnSceneActivated(null, null);
		}

		walkingBeatnik.SetBeatnik(BeatnikMgr.Instance.currentBeatnik);
	}
	
	void Update () {
		NudgeCameraIfDragging();
		UpdateFurnitureRaycast();
		// The right edge counts as seen once the camera's right side is within 0.5 units of the
		// nav rect's right bound. Half the view width is orthographicSize*aspect: size 5 at aspect
		// 1.6 gives 8, so with max.x 30 this triggers at x ≥ 21.5.
		if (camNav.camera.transform.position.x >= (camNav.navRect.max.x - camNav.camera.orthographicSize*camNav.camera.aspect - 0.5f)) {
			seenRight = true;
		}
		// Once the right edge has been seen, reaching the left edge the same way records
		// seen_apartment in local save data.
		if (seenRight) {
			if (camNav.camera.transform.position.x <= (camNav.navRect.min.x + camNav.camera.orthographicSize*camNav.camera.aspect + 0.5f)) {
				SaveData.Instance.GetPrivateData().GetLocalData().SetValue("seen_apartment", true);
			}
		}
		// The cleaning check runs every frame while dirty, as well as from SpotCleaned.
		if (state == State.kDirty) {
			CheckIfDoneCleaning();
		}
	}

	void OnDestroy() {
		if (myScene) {myScene.OnSceneActivated -= OnSceneActivated;}
		if (myScene) {myScene.OnSceneDeactivated -= OnSceneDeactivated;}
		// Cleared before disengaging, so the dragged piece's position is not written back into the
		// data here.
		data = null;
		DisengageFurniture(draggedFurniture);
		if (beatnikScrubEffect) {
			Destroy(beatnikScrubEffect);
			beatnikScrubEffect = null;
		}
	}

	void OnSceneActivated (object sender, System.EventArgs e) {
		activeApartment = this;
		// A critically dirty beatnik turns on every dirty spot and gets a scrub effect at its
		// origin, playing the off animation until scrubbing starts.
		if (PetcareMgr.Instance && PetcareMgr.Instance.GetActiveBeatnikDirtyCritical()) {
			state = State.kDirty;
			ClearAllDirtySpots();
			EnableNDirtySpots(allDirtySpots.Length);
			apartmentNeedsCleaning = true;
			Analytics.Instance.PostEvent("beatnik_apartment_dirty");
			beatnikScrubEffect = Instantiate(scrubEffectPrefab) as GameObject;
			beatnikScrubEffectAnimator = beatnikScrubEffect.GetComponent<Animator>();
			beatnikScrubEffectAnimator.Play(scrubOffAnimName);
			beatnikScrubEffect.transform.parent = BeatnikMgr.Instance.currentBeatnik.transform;
			beatnikScrubEffect.transform.localPosition = Vector3.zero;
		}
		else{
			// In the normal state every spot is hidden.
			state = State.kNormal;
			ClearAllDirtySpots();
		}
	}

	void OnSceneDeactivated (object sender, System.EventArgs e) {
		// Another apartment may already have become active, so the static is cleared only if it
		// still refers to this one.
		if (activeApartment == this) {
			activeApartment = null;
		}
		if (beatnikScrubEffect) {
			Destroy(beatnikScrubEffect);
			beatnikScrubEffect = null;
		}
		DisengageFurniture(draggedFurniture);
	}

	public void PopulateFromSaveData () {
		// Nothing is built without data, which is the case when Start found no entry for the
		// beatnik index.
		if (data == null || data.furniture == null) {
			return;
		}
		// The starting area's collider is enabled only while its bounds are read to place new
		// items.
		furnitureStartingArea.enabled = true;
		sortedFurniture.Clear();
		foreach (var f in data.furniture) {
			if (f.Value == null) {
				Debug.LogError("Error creating furniture item "+f.Key);
			}
			else{
				bool placed = false;
				// An item never placed gets a random point inside the starting area and is marked
				// placed, so later loads reuse its saved position.
				if (!f.Value.hasBeenPlaced) {
					var min = furnitureStartingArea.bounds.min;
					var max = furnitureStartingArea.bounds.max;
					f.Value.positionX = UnityEngine.Random.Range(min.x, max.x);
					f.Value.positionY = UnityEngine.Random.Range(min.y, max.y);
					f.Value.hasBeenPlaced = true;
					placed = true;
				}
				GameObject go = InstantiateFurniture(f.Value.type, f.Value.name, f.Value.GetPosition(), placed, f.Value);
				if (!go) {
					continue;
				}
				var furn = go.GetComponent<Furniture>();
				// Objects lacking a Furniture component or an item are destroyed and left out of
				// the list.
				if (furn == null) {
					Debug.LogError("Null furn com!");
					Destroy(go);
				}
				else if (furn.item == null) {
					Debug.LogError("Null furn com item!");
					Destroy(go);
				}
				else{
					// Sorting after each add keeps the list ordered by saved zOrder; List.Sort
					// gives no fixed order for equal values.
					sortedFurniture.Add(go.GetComponent<Furniture>());
					sortedFurniture.Sort(
						(i1, i2) => i1.item.zOrder.CompareTo(i2.item.zOrder)
					);

					// For a newly placed item, the saved position becomes the final position after
					// InstantiateFurniture raised and clamped it.
					if (go != null && placed) {
						f.Value.positionX = go.transform.position.x;
						f.Value.positionY = go.transform.position.y;
					}
				}
			}
		}
		furnitureStartingArea.enabled = false;
		// Renumbers zOrder to 0..n-1 and sets depth from the loaded order.
		ResortFurnitureDepth();
	}

	/// <summary>
	/// Gives each piece a zOrder equal to its new index and a z of -4 minus 0.01 per index, so
	/// three pieces get -4, -4.01 and -4.02. A piece with zOrder -1, which EngageWithFurniture
	/// assigns to the selected piece, is moved after all the others.
	/// </summary>
	void ResortFurnitureDepth () {
		var newSorted = new List<Furniture>();
		int i = 0;
		foreach (var f in sortedFurniture) {
			if (f.item.zOrder != -1) {
				f.item.zOrder = i;
				var t = f.transform.localPosition;
				t.z = -4 + i*-0.01f;
				f.transform.localPosition = t;
				newSorted.Add(f);
				i++;
			}
		}
		foreach (var f in sortedFurniture) {
			if (f.item.zOrder == -1) {
				f.item.zOrder = i;
				var t = f.transform.localPosition;
				t.z = -4 + i*-0.01f;
				f.transform.localPosition = t;
				newSorted.Add(f);
				i++;	
			}
		}
		sortedFurniture = newSorted;
	} // void ResortFurnitureDepth ()
	
	GameObject InstantiateFurniture(string type, string name, Vector2 worldPos, bool justPlaced, FurnitureItem item) {
		// An unknown type/name pair logs an error and returns null, which callers skip.
		var prefab = Furniture.GetFurniture(type, name);
		if (!prefab) {
			Debug.LogError("Trying to instantiate unknown furniture type: "+type+": "+name);
			return null;
		}
		GameObject go = Instantiate(prefab) as GameObject;
		go.transform.parent = transform;
		// The prefab's own z is kept; only x and y come from the saved position.
		Vector3 pos = new Vector3 (worldPos.x, worldPos.y, go.transform.position.z);
		// A freshly placed item's random point is treated as its base, so the item is lifted by
		// half its collider height.
		if (justPlaced && go.collider != null) {
			pos.y += go.collider.bounds.size.y/2;
		}
		go.transform.position = pos;
		ClampFurniture(go);
		var f = go.GetOrAddComponent<Furniture>();
		f.apartment = this;
		f.furnitureType = type;
		f.furnitureName = name;
		f.item = item;

		return go;
	}

	/// <summary>
	/// Keeps the piece's collider center inside the nav rect, shrunk on each side by the full size
	/// of the mover marker's box. The offset from pivot to center is added back to each bound. With
	/// xMin 0, a mover box 2 wide and a center 0.5 right of the pivot, the pivot x can go no lower
	/// than 0 + 2 - 0.5 = 1.5.
	/// </summary>
	void ClampFurniture (GameObject o) {
		float x = o.transform.position.x;
		float y = o.transform.position.y;
		float z = o.transform.position.z;
		var bounds = o.collider.bounds.center;
		var size = (furnitureMoverPrefab.collider as BoxCollider).size/2;
		x = Mathf.Clamp(x, camNav.navRect.xMin + 2*size.x - bounds.x + x, camNav.navRect.xMax - 2*size.x - bounds.x + x);
		y = Mathf.Clamp(y, camNav.navRect.yMin + 2*size.y - bounds.y + y, camNav.navRect.yMax - 2*size.y - bounds.y + y);
		o.transform.position = new Vector3(x, y, z);
	} // void ClampFurniture (GameObject o)
	
	void DeleteFurniture(Furniture f) {
		if (f == draggedFurniture) {
			DisengageFurniture(f);
			draggedFurniture = null;
		}
		// The save entry is keyed by the piece's serialization name.
		data.furniture.Remove(f.GetSerializationName());
		sortedFurniture.Remove(f);
		Destroy(f.gameObject);
		ResortFurnitureDepth();
		EventMgr.Instance.ReportGameEvent("inventory_removed_furniture");
	}
	
	/// <summary>
	/// Selecting a piece disengages any previous one, creates the X and mover markers on first use
	/// and reparents them to the new piece. Passing null only hides the markers, which is how a tap
	/// on empty space deselects.
	/// </summary>
	public void EngageWithFurniture(Furniture f) {
		if (draggedFurniture != null) {
			DisengageFurniture(draggedFurniture);
		}
		draggedFurniture = f;
		if (furnitureX == null) {
			furnitureX = Instantiate(furnitureXPrefab) as GameObject;
		}
		if (furnitureMover == null) {
			furnitureMover = Instantiate(furnitureMoverPrefab) as GameObject;
		}
		if (draggedFurniture != null) {
			furnitureX.SetActive(true);
			furnitureMover.SetActive(true);
			furnitureX.transform.parent = draggedFurniture.transform;
			furnitureMover.transform.parent = draggedFurniture.transform;
			Bounds bounds = draggedFurniture.collider.bounds;
			// The mover goes at the collider's center and the X at its upper-right corner, both 5
			// units toward negative z. The X's local x is then negated to put it on the other side
			// of the piece's origin.
			furnitureMover.transform.position = bounds.center + new Vector3(0, 0, -5);
			furnitureX.transform.position = bounds.center + bounds.extents + new Vector3(0, 0, -5);
			Vector3 p = furnitureX.transform.localPosition;
			furnitureX.transform.localPosition = new Vector3(-p.x, p.y, p.z);
			Destroy(furnitureMover.GetComponent<TweenScale>());
			Destroy(furnitureX.GetComponent<TweenScale>());
			// zOrder -1 makes ResortFurnitureDepth move the selected piece to the end of the
			// order.
			draggedFurniture.item.zOrder = -1;
			ResortFurnitureDepth();
		} else {
			furnitureX.SetActive(false);
			furnitureMover.SetActive(false);
		}
	}

	void UpdateFurnitureRaycast() {
		// While the scene isn't focusable, any selection is dropped.
		if (!myScene.focusable.GetActive()) {
			if (draggedFurniture) {
				DisengageFurniture(draggedFurniture);
			}
		}
		else if (Input.GetMouseButtonDown(0)) {
			Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
			// Layer mask 1 limits hits to the Default layer, within 100 units.
			RaycastHit[] hits = Physics.RaycastAll(ray, 100f, 1);
			Furniture touched = null;
			bool hitX = false;
			bool hitMover = false;
			// A hit on the X or mover marker takes precedence and stops the scan. Otherwise
			// touched ends as the Furniture component of the last hit checked, or null if that
			// object has none.
			foreach (var hit in hits) {
				if (hit.collider.gameObject.GetComponent<ApartmentFurnitureX>()) {
					hitX = true;
					break;
				}
				if (hit.collider.gameObject.GetComponent<ApartmentFurnitureMover>()) {
					hitMover = true;
					break;
				}
				if (draggedFurniture == null || touched != draggedFurniture) {
					touched = hit.collider.gameObject.GetComponent<Furniture>();
				}
			}
			// Pressing the X only arms deletion and locks the camera; deletion is decided on
			// release.
			if (hitX) {
				furnitureX.GetComponent<ButtonBounce>().ScaleButtonIn();
				camNav.DisableMovement(this);
				removeDraggedFurniture = true;
			}
			else if (hitMover) {
				// Pressing the mover starts dragging the selected piece and locks camera movement
				// until release.
				if (!draggedFurniture.IsMoving()) {
					draggedFurniture.StartMoving();
					furnitureMover.GetComponent<ButtonBounce>().ScaleButtonIn();
					HUDMgr.Instance.PlayClickOn();
					camNav.DisableMovement(this);
				}
			}
			else{
				// A tap on a different piece, or on nothing, switches the selection.
				if (draggedFurniture != touched) {
					EngageWithFurniture(touched);
					HUDMgr.Instance.PlayClickOn();
				}
			}
		}
		else if (!Input.GetMouseButton(0)) {
			// On release the drag ends, the camera is unlocked and the piece is clamped back
			// inside the room.
			if (draggedFurniture && draggedFurniture.IsMoving()) {
				draggedFurniture.StopMoving();
				camNav.EnableMovement(this);
				ClampFurniture(draggedFurniture.gameObject);
				draggedFurniture.SayFurnitureLineIfNew();
				furnitureMover.GetComponent<ButtonBounce>().ScaleButtonOut();
			}
			if (removeDraggedFurniture) {
				removeDraggedFurniture = false;
				HUDMgr.Instance.PlayClickOff();
				furnitureX.GetComponent<ButtonBounce>().ScaleButtonOut();
				
				// The release point is raycast again; if it is no longer over the X, nothing is
				// deleted.
				Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
				RaycastHit[] hits = Physics.RaycastAll(ray, 100f, 1);
				bool hitX = false;
				foreach (var hit in hits) {
					if (hit.collider.gameObject.GetComponent<ApartmentFurnitureX>()) {
						hitX = true;
						break;
					}
				}
				if (!hitX) {
					return;
				}
				DeleteFurniture(draggedFurniture);
				camNav.EnableMovement(this);
			}
		}
	} // void UpdateFurnitureRaycast()

	/// <summary>
	/// Null is ignored. Otherwise the piece's current x and y are saved into its data entry, both
	/// markers are hidden and the camera is unlocked. The selection is cleared only if f is the
	/// selected piece.
	/// </summary>
	public void DisengageFurniture(Furniture f) {
		if (f != null) {
			f.StopMoving();
			if (data != null) {
				data.furniture[f.GetSerializationName()].positionX = f.transform.position.x;
				data.furniture[f.GetSerializationName()].positionY = f.transform.position.y;
			}
			if (furnitureX) {
				furnitureX.SetActive(false);
			}
			if (furnitureMover) {
				furnitureMover.SetActive(false);
			}
			camNav.EnableMovement(this);
			if (f == draggedFurniture) {
				draggedFurniture = null;
			}
		}
	}
	
	/// <summary>
	/// Works only while a piece is being dragged. The border is a pixel count taken from screen
	/// width (1000 px * 0.05 = 50 px) and used on all four edges, so a corner nudges on two axes.
	/// </summary>
	public void NudgeCameraIfDragging() {
		if (draggedFurniture == null || !draggedFurniture.IsMoving()) {
			return;
		}
		int border = (int)(Screen.width*scrollBorder);
		if (Input.mousePosition.x > Screen.width-border) {
			camNav.NudgeRight();
		}
		if (Input.mousePosition.x < border) {
			camNav.NudgeLeft();
		}
		if (Input.mousePosition.y > Screen.height-border) {
			camNav.NudgeUp();
		}
		if (Input.mousePosition.y < border) {
			camNav.NudgeDown();
		}
	} // void NudgeCameraIfDragging()
	
	/// <summary>
	/// Scans the saved items' names in turn; returns false when there is no data.
	/// </summary>
	public bool HasItemInApartment (string name) {
		if (data == null || data.furniture == null) {
			return false;
		}
		foreach (var furn in data.furniture.Values) {
			if (furn.name == name) {
				return true;
			}
		}
		return false;
	}
	
	void ClearAllDirtySpots () {
		for (int i = 0; i < allDirtySpots.Length; i++) {
			allDirtySpots[i].gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Each chosen spot gets its own new scrub effect as a child, plus the animation names and
	/// animator, and is reset to full dirt as it is shown.
	/// </summary>
	void EnableNDirtySpots (int n) {
		numDirtySpots = n;
		var activeSpots = Utl.PickN<DirtySpot>(allDirtySpots, Mathf.Min(allDirtySpots.Length, n));
		BeatniksDebugMgr.Log(activeSpots.Length);
		for (int i = 0; i < activeSpots.Length; i++) {
			GameObject sparkles = Instantiate(scrubEffectPrefab) as GameObject;
			sparkles.transform.parent = activeSpots[i].transform;
			sparkles.transform.localPosition = Vector3.zero;
			activeSpots[i].scrubbingAnimName = scrubOnAnimName;
			activeSpots[i].notScrubbingAnimName = scrubOffAnimName;
			activeSpots[i].SetAnimator(sparkles.GetComponent<Animator>());
			activeSpots[i].gameObject.SetActive(true);
			activeSpots[i].ResetSpot();
		}
		// Records in local save data that the beatnik has been dirty.
		SaveData.Instance.GetPrivateData().GetLocalData().SetValue("dirty_beatnik", true);
	} // void EnableNDirtySpots (int n)

	public void SpotCleaned (DirtySpot spot) {
		numDirtySpots--;
		CheckIfDoneCleaning();
	}
	
	/// <summary>
	/// Once no spots remain, the cleaned flags and analytics event are set. Only while
	/// apartmentNeedsCleaning is the room returned to normal and the pet care manager told the
	/// beatnik is clean; that branch also clears the flag, so it runs once.
	/// </summary>
	void CheckIfDoneCleaning () {
		if (numDirtySpots == 0) {
			SaveData.Instance.GetPrivateData().GetLocalData().SetValue("apartment_got_cleaned", true);
			Analytics.Instance.PostEvent("beatnik_apartment_clean");
			SaveData.Instance.GetPrivateData().GetLocalData().SetValue("beatnik_got_cleaned", true);
		}

		if (numDirtySpots == 0 && apartmentNeedsCleaning) {
			state = State.kNormal;
			PetcareMgr.Instance.SetActiveBeatnikClean();
			apartmentNeedsCleaning = false;
		}
	}

	/// <summary>
	/// Set once the camera reaches the right edge; this class never resets it.
	/// </summary>
	bool seenRight;
}
