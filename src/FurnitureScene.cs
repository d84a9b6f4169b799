/*
 * Previews and records furniture for the current beatnik's apartment. Start loads that beatnik's
 * apartment data. While the scene is active, the UI's static events drive the rest: selecting
 * spawns a preview of the chosen piece, add stores it in the apartment's furniture map, and remove
 * deletes it. The furniture count is copied into local save data after each add or remove. At most
 * one preview is tracked, in currentFurniture.
 */
using UnityEngine;
using System;

public class FurnitureScene : MonoBehaviour
{
	public Scene myScene;
	public Transform furnitureRoot;
	public Transform furnitureTrans;
	public Transform furnitureFloorTrans;
	Furniture currentFurniture;
	
	public GameObject uiPrefab;
	GameObject ui;
	
	ApartmentSerializedData data;
	
	public GameObject alreadyOwnedObj;

	// Use this for initialization
	void Start ()
	{
		myScene.OnSceneActivated += OnSceneActivated;
		myScene.OnSceneDeactivated += OnSceneDeactivated;
		if (SceneMgr.Instance && SceneMgr.Instance.GetCurrentScene () == myScene) {
			OnSceneActivated (null, null);
		}

		if (SaveData.Instance) {
			data = SaveData.Instance.GetPrivateData ().GetApartmentData (BeatnikMgr.Instance.currentBeatnikIdx);
		}
	}

	void OnDestroy ()
	{
		if (myScene) {
			myScene.OnSceneActivated -= OnSceneActivated;
			myScene.OnSceneDeactivated -= OnSceneDeactivated;
		}

		FurnitureInventoryUI.OnFurnitureSelected -= FurnitureInventoryUI_OnFurnitureSelected;
		FurnitureInventoryUI.OnFurnitureAdd -= FurnitureInventoryUI_OnFurnitureAdd;
		FurnitureInventoryUI.OnFurnitureRemove -= FurnitureInventoryUI_OnFurnitureRemove;
	}

	void OnSceneActivated (object sender, EventArgs e)
	{
		if (uiPrefab) {
			ui = HUDMgr.Instance.CreateSceneUI (uiPrefab);
		}

		// The UI gets the already-owned marker and the furniture root, and the marker starts
		// hidden.
		ui.GetComponent<FurnitureInventoryUI> ().SetFurnitureInApartmentObj (alreadyOwnedObj);

		ui.GetComponent<FurnitureInventoryUI> ().SetFurnitureObj (furnitureRoot.gameObject);

		alreadyOwnedObj.SetActive (false);

		FurnitureInventoryUI.OnFurnitureSelected += FurnitureInventoryUI_OnFurnitureSelected;
		FurnitureInventoryUI.OnFurnitureAdd += FurnitureInventoryUI_OnFurnitureAdd;
		FurnitureInventoryUI.OnFurnitureRemove += FurnitureInventoryUI_OnFurnitureRemove;
	}

	void FurnitureInventoryUI_OnFurnitureRemove (object sender, EventArgs e)
	{
		RemoveCurrrentFurniture ();
	}

	void FurnitureInventoryUI_OnFurnitureAdd (object sender, EventArgs e)
	{
		AddCurrentFurniture ();
	}

	void OnSceneDeactivated (object sender, EventArgs e)
	{
		if (ui) {
			Destroy (ui);
		}
		ui = null;

		FurnitureInventoryUI.OnFurnitureSelected -= FurnitureInventoryUI_OnFurnitureSelected;
		FurnitureInventoryUI.OnFurnitureAdd -= FurnitureInventoryUI_OnFurnitureAdd;
		FurnitureInventoryUI.OnFurnitureRemove -= FurnitureInventoryUI_OnFurnitureRemove;
	}
	
	void FurnitureInventoryUI_OnFurnitureSelected (string type, string name)
	{
		// The previous preview is destroyed before the empty check, so an empty type or name
		// clears the preview without spawning another.
		if (currentFurniture != null) {
			Destroy (currentFurniture.gameObject);
		}

		if (type == string.Empty || name == string.Empty) {
			return;
		}

		GameObject furniturePrefab = Furniture.GetFurniture (type, name);

		if (!furniturePrefab) {
			return;
		}

		GameObject instance = Instantiate (furniturePrefab) as GameObject;


		if (Furniture.IsOnFloor (type, name)) {
			Vector3 position = new Vector3 (0, 0, 0);
			// Sets local y so the collider's bottom rests at the floor transform's origin, given
			// an unscaled, unrotated floor. With the pivot at y 0 and bounds centered at y 2 with
			// extent 1 (bottom at 1), y = 1 - 2 + 0 = -1, which lowers the bottom to 0.
			position.y = instance.collider.bounds.extents.y - instance.collider.bounds.center.y + instance.transform.position.y;
			instance.transform.parent = furnitureFloorTrans;
			instance.transform.localPosition = position;
		} else {
			instance.transform.parent = furnitureTrans;
			instance.transform.localPosition = Vector3.zero;
		}

		currentFurniture = instance.GetOrAddComponent < Furniture> ();
		currentFurniture.furnitureName = name;
		currentFurniture.furnitureType = type;
	}

	bool HasCurrentFurniture ()
	{
		if (!currentFurniture) {
			return false;
		}
		// Ownership is a key lookup by the piece's serialization name in the loaded apartment
		// data.
		return data.furniture.ContainsKey (currentFurniture.GetSerializationName ());
	}

	void AddCurrentFurniture ()
	{
		if (!currentFurniture) {
			return;
		}

		FurnitureItem item = new FurnitureItem ();
		item.name = currentFurniture.furnitureName;
		item.type = currentFurniture.furnitureType;
		// A newly added piece starts as not yet placed.
		item.hasBeenPlaced = false;

		// Assigning by key means that adding a piece already stored replaces its entry instead of
		// duplicating it, so the count stays the same.
		data.furniture [currentFurniture.GetSerializationName ()] = item;
		
		Furniture.ForgetFurnitureLine(currentFurniture.furnitureType, currentFurniture.furnitureName);
		BeatnikMgr.Instance.currentBeatnik.conversation.ForceSpokenToken("just_moved_in");
		BeatnikMgr.Instance.currentBeatnik.conversation.Cancel("just_moved_in");
		
		// The saved count is rewritten from the map's size here and again in
		// RemoveCurrrentFurniture.
		SaveData.Instance.GetPrivateData().GetLocalData().SetValue("apartment_furniture", data.furniture.Count);
	}

	void RemoveCurrrentFurniture ()
	{
		if (!currentFurniture) {
			return;
		}

		data.furniture.Remove (currentFurniture.GetSerializationName ());
		
		SaveData.Instance.GetPrivateData().GetLocalData().SetValue("apartment_furniture", data.furniture.Count);
	}
}
