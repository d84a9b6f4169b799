/*
 * Shows a preview of the furniture chosen in the store and plays a purchase animation. While the
 * scene is active, it owns the scene UI and listens to static FurnitureStoreInventoryUI events.
 * The handlers are detached on deactivation and again in OnDestroy, so the static events drop
 * their reference to this object. Start also posts an analytics event and turns the furniture
 * blinger off.
 */
using System;
using UnityEngine;

public class FurnitureStore : MonoBehaviour
{
	public Scene myScene;
	public Transform furnitureTrans;
	public Transform furnitureFloorTrans;
	Furniture currentFurniture;

	public GameObject uiPrefab;
	GameObject ui;
	
	public Animator purchaseAnimator;
	public string purchaseAnimName;

	// Use this for initialization
	void Start ()
	{
		myScene.OnSceneActivated += OnSceneActivated;
		myScene.OnSceneDeactivated += OnSceneDeactivated;

		if (Analytics.Instance) {
			// The enter event is posted once per Start, not on each scene activation.
			Analytics.Instance.PostEvent ("enter_furniture_store", null);
		}

		if (SceneMgr.Instance && SceneMgr.Instance.GetCurrentScene () == myScene) {
			OnSceneActivated (null, null);
		}

		CityNewBlinger.SetBlinger (CityNewBlinger.BlingerType.kFurniture, false);
	}

	void OnDestroy ()
	{
		if (myScene) {
			myScene.OnSceneActivated -= OnSceneActivated;
			myScene.OnSceneDeactivated -= OnSceneDeactivated;
		}

		FurnitureStoreInventoryUI.OnFurnitureSelected -= FurnitureInventoryUI_OnFurnitureSelected;
		FurnitureStoreInventoryUI.OnFurniturePurchased -= FurnitureStoreInventoryUI_OnFurniturePurchased;
	}

	void OnSceneActivated (object sender, EventArgs e)
	{
		if (uiPrefab) {
			ui = HUDMgr.Instance.CreateSceneUI (uiPrefab);
		}

		FurnitureStoreInventoryUI.OnFurnitureSelected += FurnitureInventoryUI_OnFurnitureSelected;
		FurnitureStoreInventoryUI.OnFurniturePurchased += FurnitureStoreInventoryUI_OnFurniturePurchased;
	}

	void FurnitureStoreInventoryUI_OnFurniturePurchased ()
	{
		// Plays the configured clip by name; a purchase leaves the preview as it is.
		purchaseAnimator.Play(purchaseAnimName);
	}

	void OnSceneDeactivated (object sender, EventArgs e)
	{
		if (ui) {
			Destroy (ui);
		}
		ui = null;

		FurnitureStoreInventoryUI.OnFurnitureSelected -= FurnitureInventoryUI_OnFurnitureSelected;
		FurnitureStoreInventoryUI.OnFurniturePurchased -= FurnitureStoreInventoryUI_OnFurniturePurchased;
	}

	void FurnitureInventoryUI_OnFurnitureSelected (string type, string name)
	{
		// Destroying the old preview first means an empty selection simply removes it.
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
			// Uses the same placement as the apartment scene, moving the collider's bottom onto
			// the floor transform's origin. For example, bounds center y 2, extent 1 and pivot y 0
			// give local y -1.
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
}
