/*
 * Drives the food store scene's conveyor-belt preview. While the scene is active, it creates the
 * scene UI and listens to static FoodStoreInventoryUI events. Selecting a food, ingredient or
 * recipe swaps the preview's texture and scale, and buying spawns an item-added effect and replays
 * a bounce. Handlers are attached on activation and detached on deactivation and on destroy,
 * because static events keep a reference to this object until removed.
 */
using System;
using UnityEngine;

public class FoodStore : MonoBehaviour
{
	public Scene myScene;
	public GameObject uiPrefab;
	GameObject ui;
	public GameObject conveyorBeltPreview;
	public Animator conveyorBeltPreviewAnimator;
	Vector3 conveyorBeltPreviewScale;
	public Texture2D recipeTex;

	public Animator itemAddedAnim;

	// Use this for initialization
	void Start ()
	{
		myScene.OnSceneActivated += OnSceneActivated;
		myScene.OnSceneDeactivated += OnSceneDeactivated;
		// If the scene is already current when Start runs, activation is called by hand so the UI
		// and handlers are still set up.
		if (SceneMgr.Instance && SceneMgr.Instance.GetCurrentScene () == myScene) {
			OnSceneActivated (null, null);
		}

		conveyorBeltPreview.SetActive (false);
		// The preview's authored scale is stored once and each selection starts from it, so a
		// scaled food never carries its size over to the next item.
		conveyorBeltPreviewScale = conveyorBeltPreview.transform.localScale;

		CityNewBlinger.SetBlinger (CityNewBlinger.BlingerType.kFood, false);
	}

	void OnDestroy ()
	{
		if (myScene) {
			myScene.OnSceneActivated -= OnSceneActivated;
			myScene.OnSceneDeactivated -= OnSceneDeactivated;
		}

		FoodStoreInventoryUI.OnFoodSelected -= FoodStoreInventoryUI_OnFoodSelected;
		FoodStoreInventoryUI.OnIngredientSelected -= FoodStoreInventoryUI_OnIngredientSelected;
		FoodStoreInventoryUI.OnRecipeSelected -= FoodStoreInventoryUI_OnRecipeSelected;

		FoodStoreInventoryUI.OnFoodBuy -= FoodStoryInventoryUI_OnFoodBuy;
		FoodStoreInventoryUI.OnIngredientBuy -= FoodStoryInventoryUI_OnIngredientBuy;
	}

	void OnSceneActivated (object sender, EventArgs e)
	{
		if (uiPrefab) {
			ui = HUDMgr.Instance.CreateSceneUI (uiPrefab);
		}

		FoodStoreInventoryUI.OnFoodSelected += FoodStoreInventoryUI_OnFoodSelected;
		FoodStoreInventoryUI.OnIngredientSelected += FoodStoreInventoryUI_OnIngredientSelected;
		FoodStoreInventoryUI.OnRecipeSelected += FoodStoreInventoryUI_OnRecipeSelected;

		FoodStoreInventoryUI.OnFoodBuy += FoodStoryInventoryUI_OnFoodBuy;
		FoodStoreInventoryUI.OnIngredientBuy += FoodStoryInventoryUI_OnIngredientBuy;
	}

	void FoodStoreInventoryUI_OnRecipeSelected (string name)
	{
		// An empty name means nothing is selected and hides the preview; every recipe uses the
		// single recipeTex.
		if (name == string.Empty) {
			conveyorBeltPreview.SetActive (false);
		} else {
			conveyorBeltPreview.SetActive (true);
			conveyorBeltPreview.renderer.material.mainTexture = recipeTex;
			conveyorBeltPreview.transform.localScale = conveyorBeltPreviewScale;
		}
	}

	void FoodStoreInventoryUI_OnIngredientSelected (string name)
	{
		if (name == string.Empty) {
			conveyorBeltPreview.SetActive (false);
		} else {
			conveyorBeltPreview.SetActive (true);
			conveyorBeltPreview.renderer.material.mainTexture = CookingMgr.Instance.ingredients [name].GetTexture ();
			conveyorBeltPreview.transform.localScale = conveyorBeltPreviewScale;
		}
	}

	void FoodStoreInventoryUI_OnFoodSelected (string name)
	{
		if (name == string.Empty) {
			conveyorBeltPreview.SetActive (false);
		} else {
			conveyorBeltPreview.SetActive (true);
			// Food previews are scaled by the food's own factor: a base of (1,1,1) and a factor of
			// 1.5 give (1.5,1.5,1.5). The name is looked up in CookingMgr.Instance.food.
			conveyorBeltPreview.transform.localScale = conveyorBeltPreviewScale * CookingMgr.Instance.food [name].GetScale ();
			conveyorBeltPreview.renderer.material.mainTexture = CookingMgr.Instance.food [name].GetTexture ();
		}
	}

	void FoodStoryInventoryUI_OnFoodBuy (string name)
	{
		Instantiate (itemAddedAnim, conveyorBeltPreview.transform.position, conveyorBeltPreview.transform.rotation);
		// Layer 0 and normalized time 0 restart the bounce from its first frame, even if it is
		// already playing.
		conveyorBeltPreviewAnimator.Play ("food_bounce", 0, 0);
	}

	void FoodStoryInventoryUI_OnIngredientBuy (string name)
	{
		Instantiate (itemAddedAnim,conveyorBeltPreview.transform.position,conveyorBeltPreview.transform.rotation);
		conveyorBeltPreviewAnimator.Play ("food_bounce", 0, 0);
	}

	void OnSceneDeactivated (object sender, EventArgs e)
	{
		if (ui) {
			Destroy (ui);
		}
		ui = null;

		FoodStoreInventoryUI.OnFoodSelected -= FoodStoreInventoryUI_OnFoodSelected;
		FoodStoreInventoryUI.OnIngredientSelected -= FoodStoreInventoryUI_OnIngredientSelected;
		FoodStoreInventoryUI.OnRecipeSelected -= FoodStoreInventoryUI_OnRecipeSelected;

		FoodStoreInventoryUI.OnFoodBuy -= FoodStoryInventoryUI_OnFoodBuy;
		FoodStoreInventoryUI.OnIngredientBuy -= FoodStoryInventoryUI_OnIngredientBuy;
	}
}
