/*
 * Runs the feeding scene. On scene activation it creates the food inventory HUD and the mixing
 * panel, subscribes to the inventory's static food, ingredient and tab events, and turns each
 * selection into a pet animation request. The dragged food object calls back into EatFood,
 * CancelFood, DiscardFood and the hover and drop methods, which update stock, rewards, save flags
 * and the return box animator. foodType holds the last selected food name and is read by Mix and
 * by the eat and cancel paths. Deactivation destroys the HUD and unsubscribes; OnDestroy repeats
 * the unsubscription and destroys the feed zone, which Start moves onto the pet's mouth bone.
 */
using UnityEngine;
using System.Collections.Generic;

public class Kitchen : MonoBehaviour {

	public Scene myScene;

	public GameObject mixUIPrefab;
	KitchenMixUI mixUI;

	public KitchenFood food;
	/// <summary>
	/// Name of the last food chosen in the inventory; an empty string means nothing is selected,
	/// and the garbage food name marks the food the pet rejects.
	/// </summary>
	private string foodType;

	// UI elements
	public GameObject uiPrefab;
	private GameObject ui;
	private FoodInventoryUI foodUi;

	public Animator tastyCrumbles;
	public Animator untastyCrumbles;

	#region Drag and Drop elements
	// The box colliders detecting the destination of the dragged object
	public BoxCollider feedZone;
	public BoxCollider returnToInventoryZone;
	#endregion

	public ParticleSystem craftingPoof;
	public AudioClip craftingSFX;

	public ParticleSystem badCraftingPoof;
	public AudioClip badCraftingSFX;

	#region core lifecycle
	void Start() {
		// Register for scene lifecycle delegates.
		myScene.OnSceneActivated += OnSceneActivated;
		myScene.OnSceneDeactivated += OnSceneDeactivated;

		// Check whether the scene is the current scene.
		if (SceneMgr.Instance && SceneMgr.Instance.GetCurrentScene() == myScene) {
			OnSceneActivated(null, null);
		}
		
		if (BeatnikMgr.Instance && BeatnikMgr.Instance.currentBeatnik) {
			// Moves the feed trigger onto the pet's mouth bone so dropping food counts only near
			// the mouth; OnSceneDeactivated moves it back under this object.
			feedZone.transform.parent = BeatnikMgr.Instance.currentBeatnik.animationController.GetMouthBone();
			feedZone.transform.localPosition = Vector3.zero;
		}

		if (InTutorialMode())
		{
			// During the tutorial the return box is hidden, so food cannot be put back into the
			// inventory.
			returnToInventoryZone.gameObject.SetActive(false);
		}

		EventMgr.Instance.ReportGameEvent("kitchen_entered");
	}

    void OnDestroy()
	{
	    if (myScene)
	    {
            myScene.OnSceneActivated -= OnSceneActivated;
            myScene.OnSceneDeactivated -= OnSceneDeactivated;
        }
        
		FoodInventoryUI.OnFoodSelected -= FoodInventoryUI_OnFoodSelected;
		FoodInventoryUI.OnIngredientSelected -= FoodInventoryUI_OnIngredientSelected;
		FoodInventoryUI.OnTabChanged -= Instance_OnTabChanged;

		if (BeatnikMgr.Instance && BeatnikMgr.Instance.currentBeatnik && BeatnikMgr.Instance.currentBeatnik.animationController) 
		{
			BeatnikMgr.Instance.currentBeatnik.animationController.ClearRequestState();
		}

        // Destroyed explicitly because Start may have moved it outside this object's hierarchy,
        // where destroying the kitchen would not reach it.
        Destroy(feedZone.gameObject);
	}
	#endregion

	#region scene entry/exit
	void OnSceneActivated(object sender, System.EventArgs e) {

		if (uiPrefab) {
			ui = HUDMgr.Instance.CreateSceneUI( uiPrefab );
			foodUi = ui.GetComponent<FoodInventoryUI>();

			mixUI = HUDMgr.Instance.CreateSceneUI ( mixUIPrefab ).GetComponent<KitchenMixUI>();
			mixUI.SetKitchen(this);
		}
		// Syncs the mix panel and the pet's pose with whatever tab the new inventory opened on,
		// before the tab event is subscribed.
		Instance_OnTabChanged();

		// These handlers are added on every activation and removed on deactivation, so repeated
		// scene visits do not stack duplicate handlers.
		FoodInventoryUI.OnFoodSelected += FoodInventoryUI_OnFoodSelected;
		FoodInventoryUI.OnIngredientSelected += FoodInventoryUI_OnIngredientSelected;
		FoodInventoryUI.OnTabChanged += Instance_OnTabChanged;
		
		BeatnikMgr.Instance.currentBeatnik.animationController.ExternalRequestState(BeatnikAnimationController.AnimationState.kKitchenIdle, true);

		if(PetcareMgr.Instance.GetActiveBeatnikHungry())
			foodUi.SwitchToNamedTab("food");
	}
	
	void Instance_OnTabChanged()
	{
		string curTab = foodUi.GetSelectedTabName();
		if (curTab == "ingredients")
		{
			// The ingredients tab shows the mix panel and excites the pet.
			mixUI.gameObject.SetActive(true);
			BeatnikMgr.Instance.currentBeatnik.animationController.ExternalRequestState(BeatnikAnimationController.AnimationState.kFoodExcited);
		}
		else 
		{
			// Clearing both slot images also hides the mix button, because KitchenMixUI shows it
			// only when both slots hold a texture.
			mixUI.SetLeftImage(null);
			mixUI.SetRightImage(null);
			mixUI.gameObject.SetActive(false);
			
			if (!foodUi.mixing)
			{
				BeatnikMgr.Instance.currentBeatnik.animationController.ExternalRequestState(BeatnikAnimationController.AnimationState.kKitchenIdle);
			}
		}
		
		// Any tab change hides the food object until a new food is selected.
		food.gameObject.SetActive(false);
		
		// A hungry pet on the food tab gets the garbage food preselected, unless a mix is in
		// progress.
		if(curTab == "food" && !foodUi.mixing && 
			PetcareMgr.Instance.GetActiveBeatnikHungry())
		{
			foodUi.SelectNamedElement(CookingMgr.Instance.GetGarbageFoodName());
		}
	}
	
	void FoodInventoryUI_OnIngredientSelected (int slot, string ingredient) {
		// An empty ingredient clears the slot; otherwise the texture is looked up by ingredient
		// name. Slot 0 is the left image and slot 1 the right one.
		if(ingredient == string.Empty)
			mixUI.SetImage (null, slot);
		else
			mixUI.SetImage (CookingMgr.Instance.ingredients[ingredient].GetTexture(), slot);
	}
	
	void FoodInventoryUI_OnFoodSelected (string foodName) {
		foodType = foodName;
		// Deselection hides the food and only makes it interactable again, keeping its current
		// texture and scale.
		if(foodName == string.Empty) {
			food.gameObject.SetActive(false);
			food.FoodChanged();
		}
		else {
			SaveData.Instance.GetPrivateData().GetLocalData().SetValue("has_selected_food", true);
			food.gameObject.SetActive(true);
			food.FoodChanged(CookingMgr.Instance.food[foodName].GetTexture(), CookingMgr.Instance.food[foodName].GetScale());

			// Every food except garbage counts as wanted and excites the pet; garbage makes it
			// horrified.
			if(BeatnikWantsThat()){
				BeatnikMgr.Instance.currentBeatnik.animationController.ExternalRequestState(BeatnikAnimationController.AnimationState.kFoodExcited);
			}
			else if (foodType == CookingMgr.Instance.GetGarbageFoodName()){
				BeatnikMgr.Instance.currentBeatnik.animationController.ExternalRequestState(BeatnikAnimationController.AnimationState.kFoodHorrified);
			}
		}

		// Garbage gets a second reaction: a pet that is not hungry refuses it and the food plays
		// its trash animation, while a hungry pet is only horrified.
		if(foodName == CookingMgr.Instance.GetGarbageFoodName()) {
			if(!PetcareMgr.Instance.GetActiveBeatnikHungry()) {
				BeatnikMgr.Instance.currentBeatnik.animationController.ExternalRequestState(BeatnikAnimationController.AnimationState.kWillNotEat);
				food.StartDiscard();
			}
			else {
				BeatnikMgr.Instance.currentBeatnik.animationController.ExternalRequestState(BeatnikAnimationController.AnimationState.kFoodHorrified);				
			}
		}
	}
	
	void OnSceneDeactivated (object sender, System.EventArgs e) {
		if (ui) {
			// Only the inventory and mix panel are destroyed here; the subscriptions are removed
			// below and the feed zone goes back under this object.
			Destroy (ui);
		}
		if (mixUI) {
			Destroy (mixUI.gameObject);
		}
		ui = null;
		foodUi = null;

		FoodInventoryUI.OnFoodSelected -= FoodInventoryUI_OnFoodSelected;
		FoodInventoryUI.OnIngredientSelected -= FoodInventoryUI_OnIngredientSelected;
		FoodInventoryUI.OnTabChanged -= Instance_OnTabChanged;

		feedZone.transform.SetParent(transform);
	}
	#endregion

	public void Mix() {
		foodUi.CombineIngredients ();
		// The effect depends on foodType as it stands after CombineIngredients returns: garbage
		// gets the bad poof and sound, and any other food gets the normal ones.
		if( foodType != CookingMgr.Instance.GetGarbageFoodName()){
			craftingPoof.Play();
			AudioSource.PlayClipAtPoint(craftingSFX, transform.position);
		}
		else
		{
			badCraftingPoof.Play();
			AudioSource.PlayClipAtPoint(badCraftingSFX, transform.position);
		}
	}
	
	public void RemoveIngredient (int slot) {
		foodUi.RemoveIngredient(slot);
	}

	#region interacting with food
	public void EatFood() {
		returnToInventoryZone.GetComponent<Animator>().Play("food_inventory_inactive");
		// Outside the tutorial, a non-garbage food with no stock left is refused after the
		// inactive animation has played. Garbage and tutorial food can be eaten with no stock.
		if(InventoryMgr.Instance.GetNumFood(foodType) <= 0 && foodType != CookingMgr.Instance.GetGarbageFoodName() && !InTutorialMode())
		{
			BeatniksDebugMgr.LogError("Trying to eat food that you're out off, damn...");
			// There's no food to remove.
			return;
		}
		
		// This local variable hides the KitchenFood field of the same name for the rest of the
		// method.
		CookingFood food = CookingMgr.Instance.food[foodType];
		
		if(BeatnikWantsThat()){
			BeatnikMgr.Instance.currentBeatnik.animationController.ExternalRequestState(BeatnikAnimationController.AnimationState.kEatFoodEnjoy);
			tastyCrumbles.Play("tasty_crumbles_on");
		}
		else{
			BeatnikMgr.Instance.currentBeatnik.animationController.ExternalRequestState(BeatnikAnimationController.AnimationState.kEatFoodDislike);
            untastyCrumbles.Play("untasty_crumbles_on");
		}

		// The recipe is checked before any rewards are redeemed. Owning the recipe adds the buffed
		// rewards on top of the base ones.
		bool hasRecipe = InventoryMgr.Instance.HasRecipe(foodType);

		food.RedeemRewards();
		
		if(hasRecipe) {
			food.RedeemBuffedRewards();
		}
		
		// Stock drops by one only for real food outside the tutorial; for example, two portions of
		// a food leave one after eating.
		if(foodType != CookingMgr.Instance.GetGarbageFoodName() && !InTutorialMode()) {
			InventoryMgr.Instance.ModifyNumFood(foodType, -1);
		}

		SaveData.Instance.GetPrivateData().GetLocalData().SetValue("has_eaten", true);
		
		foodUi.FoodEaten();
		foodUi.RemoveSelection();

		EventMgr.Instance.ReportGameEvent( "food_eaten_"+food.name);
		var eventData = new Dictionary<string,object>();
		eventData["food"] = foodType;
		Analytics.Instance.PostEvent ("fed_beatnik", eventData);
    }
	
	public void CancelFood () {
		if(BeatnikWantsThat()){
			BeatnikMgr.Instance.currentBeatnik.animationController.ExternalRequestState(BeatnikAnimationController.AnimationState.kWantedThatFood);
		}
		else{
			BeatnikMgr.Instance.currentBeatnik.animationController.ExternalRequestState(BeatnikAnimationController.AnimationState.kDidNotWantThatFood);
		}
		
		EventMgr.Instance.ReportGameEvent("food_returned_"+foodType);

		// The selected food goes back to the inventory and the selection is cleared. The return
		// box plays its placing animation.
		foodUi.MoveSelectedFoodToInventory();
		foodUi.RemoveSelection();

		returnToInventoryZone.GetComponent<Animator>().Play("food_inventory_place_food");
	}

	bool BeatnikWantsThat()
	{
		// Any food that is not the garbage food counts as wanted, including an empty foodType.
		return foodType != CookingMgr.Instance.GetGarbageFoodName();
	}
	
	public void DiscardFood () {
		// Unlike CancelFood, this leaves the selection in place and triggers no pet reaction.
		foodUi.MoveSelectedFoodToInventory();

		returnToInventoryZone.GetComponent<Animator>().Play("food_inventory_inactive");
	}
	#endregion

	public BoxCollider GetFeedZone()
	{
		return feedZone;
	}
	
	public BoxCollider GetReturnToInventoryZone()
	{
		return returnToInventoryZone;
	}
	
	public void FoodPickedUp()
	{
		// While food is dragged the inventory HUD slides away and the return box appears;
		// FoodDropped brings the HUD back.
		foodUi.GetComponent<Animator>().Play("food_hud_disappear");
		returnToInventoryZone.GetComponent<Animator>().Play("food_inventory_intro");
	}
	
	public void FoodDropped()
	{
		foodUi.GetComponent<Animator>().Play("food_hud_reappear");
	}

    public void BackToTable()
    {
        returnToInventoryZone.GetComponent<Animator>().Play("food_inventory_inactive");
    }
	
	private bool InTutorialMode()
	{
		// Without a SaveData instance the kitchen behaves as outside the tutorial; otherwise the
		// kitchen_tutorial local flag decides.
		if (!SaveData.Instance) {
			return false;
		}
		
		return (SaveData.Instance.GetPrivateData().GetLocalData().GetValue("kitchen_tutorial", true));
	}

	public void FoodReturnHover()
	{
		returnToInventoryZone.GetComponent<Animator>().Play("food_inventory_hover");
	}

	public void FoodReturnStopHover()
	{
		returnToInventoryZone.GetComponent<Animator>().Play("food_inventory_idle");
	}
} // class Kitchen
