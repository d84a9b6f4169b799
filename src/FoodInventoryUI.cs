using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The kitchen's inventory panel, with two tabs: "food" lists the dishes held (InventoryMgr) and
/// "ingredients" the ingredients held. Picking a dish puts it on the table (OnFoodSelected);
/// picking an ingredient fills the first free mixing slot (OnIngredientSelected). Mixing the two
/// slots cooks through CookingMgr and selects the result. Counts shown leave out what sits on the
/// table or in a slot; the stock itself changes only on cooking (here) and eating (Kitchen).
/// </summary>
[RequireComponent(typeof(Animator))]
public class FoodInventoryUI : MonoBehaviour
{
	public static event Action<string> OnFoodSelected;
	public static event Action<int, string> OnIngredientSelected;
	public static event Action OnTabChanged;

	const string kFoodTab = "food";
	const string kIngredientsTab = "ingredients";

	public UIGrid grid;
	public GameObject itemPrefab;
	public GameObject foodTabButton;
	public GameObject ingredientsTabButton;

	/// <summary>
	/// True while a mix switches to the food tab and selects what it made, so the kitchen does
	/// not replace that selection.
	/// </summary>
	[HideInInspector]
	public bool mixing;

	/// <summary>
	/// The panel opens on the ingredients; the kitchen switches a hungry pet to the food.
	/// </summary>
	private string selectedTab = kIngredientsTab;
	private string selectedFood = string.Empty;
	private bool foodOnTable;
	private string[] slots = { string.Empty, string.Empty };
	private List<GameObject> cells = new List<GameObject>();

	void Start()
	{
		if (foodTabButton)
		{
			Utl.Hook(foodTabButton, FoodTabClicked, false);
		}
		if (ingredientsTabButton)
		{
			Utl.Hook(ingredientsTabButton, IngredientsTabClicked, false);
		}
		if (InventoryMgr.Instance)
		{
			InventoryMgr.Instance.OnNumFoodsUpdated += Instance_OnInventoryUpdated;
			InventoryMgr.Instance.OnNumIngredientsUpdated += Instance_OnInventoryUpdated;
		}
		Refresh();
	}

	void OnDestroy()
	{
		if (InventoryMgr.Instance)
		{
			InventoryMgr.Instance.OnNumFoodsUpdated -= Instance_OnInventoryUpdated;
			InventoryMgr.Instance.OnNumIngredientsUpdated -= Instance_OnInventoryUpdated;
		}
	}

	void Instance_OnInventoryUpdated(object sender, EventArgs e)
	{
		Refresh();
	}

	#region tabs
	public string GetSelectedTabName()
	{
		return selectedTab;
	}

	public void FoodTabClicked()
	{
		SwitchToNamedTab(kFoodTab);
	}

	public void IngredientsTabClicked()
	{
		SwitchToNamedTab(kIngredientsTab);
	}

	/// <summary>
	/// Leaving a tab drops its selection quietly (the kitchen clears the table and the mixing
	/// slots itself on OnTabChanged).
	/// </summary>
	public void SwitchToNamedTab(string tabName)
	{
		if (tabName != kFoodTab && tabName != kIngredientsTab)
		{
			BeatniksDebugMgr.LogError("Unknown food inventory tab " + tabName);
			return;
		}
		if (tabName == selectedTab)
		{
			return;
		}

		selectedTab = tabName;
		selectedFood = string.Empty;
		foodOnTable = false;
		slots[0] = string.Empty;
		slots[1] = string.Empty;
		Refresh();

		if (OnTabChanged != null)
		{
			OnTabChanged();
		}
	}
	#endregion

	#region selection
	/// <summary>
	/// On the food tab, puts the named dish on the table (any known dish, held or not, such as the
	/// garbage food); on the ingredients tab, adds the ingredient to a free slot.
	/// </summary>
	public void SelectNamedElement(string elementName)
	{
		if (selectedTab == kFoodTab)
		{
			SelectFood(elementName);
		}
		else
		{
			AddIngredient(elementName);
		}
	}

	void SelectFood(string foodName)
	{
		if (!CookingMgr.Instance.food.ContainsKey(foodName))
		{
			BeatniksDebugMgr.LogError("Unknown food " + foodName, BeatniksDebugMgr.Context.kCooking);
			return;
		}
		selectedFood = foodName;
		foodOnTable = true;
		Refresh();

		if (OnFoodSelected != null)
		{
			OnFoodSelected(foodName);
		}
	}

	void FoodClicked(string foodName)
	{
		if (foodName == selectedFood)
		{
			RemoveSelection();
		}
		else
		{
			SelectFood(foodName);
		}
	}

	void AddIngredient(string ingredient)
	{
		if (!CookingMgr.Instance.ingredients.ContainsKey(ingredient) || GetAvailableIngredients(ingredient) <= 0)
		{
			return;
		}
		int slot = Array.IndexOf(slots, string.Empty);
		if (slot < 0)
		{
			return;
		}
		slots[slot] = ingredient;
		Refresh();

		if (OnIngredientSelected != null)
		{
			OnIngredientSelected(slot, ingredient);
		}
	}

	public void RemoveIngredient(int slot)
	{
		if (slot < 0 || slot >= slots.Length || slots[slot] == string.Empty)
		{
			return;
		}
		slots[slot] = string.Empty;
		Refresh();

		if (OnIngredientSelected != null)
		{
			OnIngredientSelected(slot, string.Empty);
		}
	}

	/// <summary>
	/// Cooks the two slotted ingredients, which are used up. A real dish joins the stock, counts
	/// as crafted and gives its craft rewards; a failed mix gives the garbage food, which is never
	/// stocked. Either way the result is selected on the food tab.
	/// </summary>
	public void CombineIngredients()
	{
		if (slots[0] == string.Empty || slots[1] == string.Empty)
		{
			return;
		}

		string[] used = { slots[0], slots[1] };
		CookingFood result = CookingMgr.Instance.CreateFoodFromIngredients(used);

		for (int i = 0; i < used.Length; i++)
		{
			slots[i] = string.Empty;
			InventoryMgr.Instance.ModifyNumIngredients(used[i], -1);
			if (OnIngredientSelected != null)
			{
				OnIngredientSelected(i, string.Empty);
			}
		}

		if (result.name != CookingMgr.Instance.GetGarbageFoodName())
		{
			InventoryMgr.Instance.ModifyNumFood(result.name, 1);
			SaveData.Instance.GetPrivateData().GetLocalData().AddCraftedFood(result.name);
			result.RedeemCraftRewards();
		}

		mixing = true;
		try
		{
			SwitchToNamedTab(kFoodTab);
			SelectFood(result.name);
		}
		finally
		{
			mixing = false;
		}
	}

	/// <summary>
	/// The dish on the table was eaten; the kitchen has already taken it from the stock.
	/// </summary>
	public void FoodEaten()
	{
		foodOnTable = false;
		Refresh();
	}

	public void RemoveSelection()
	{
		foodOnTable = false;
		if (selectedFood == string.Empty)
		{
			return;
		}
		selectedFood = string.Empty;
		Refresh();
		StartCoroutine(RaiseSelectionCleared());
	}

	/// <summary>
	/// Tells of the cleared selection a frame later, once the caller (Kitchen.EatFood) is done with the food it had.
	/// </summary>
	System.Collections.IEnumerator RaiseSelectionCleared()
	{
		yield return null;
		if (selectedFood == string.Empty && OnFoodSelected != null)
		{
			OnFoodSelected(string.Empty);
		}
	}

	/// <summary>
	/// The dish on the table goes back to the list, and the selection is cleared.
	/// </summary>
	public void MoveSelectedFoodToInventory()
	{
		foodOnTable = false;
		RemoveSelection();
		Refresh();
	}
	#endregion

	#region list
	int GetAvailableIngredients(string ingredient)
	{
		int count = InventoryMgr.Instance.GetNumIngredients(ingredient);
		foreach (string slotted in slots)
		{
			if (slotted == ingredient)
			{
				count--;
			}
		}
		return count;
	}

	/// <summary>
	/// Rebuilds the cells of the open tab, one per item held, named for the item.
	/// </summary>
	public void Refresh()
	{
		Utl.ClearCells(cells);
		if (!InventoryMgr.Instance || !CookingMgr.Instance || CookingMgr.Instance.food == null)
		{
			return;
		}

		bool foodTab = selectedTab == kFoodTab;
		List<string> names = new List<string>((foodTab ? InventoryMgr.Instance.GetReadOnlyFood() : InventoryMgr.Instance.GetReadOnlyIngredients()).Keys);
		names.Sort(string.CompareOrdinal);

		foreach (string itemName in names)
		{
			string item = itemName;
			if (foodTab)
			{
				CookingFood food;
				if (!CookingMgr.Instance.food.TryGetValue(item, out food))
				{
					continue;
				}
				int count = InventoryMgr.Instance.GetNumFood(item) - (foodOnTable && item == selectedFood ? 1 : 0);
				if (count > 0)
				{
					AddCell(item, OTAAssetMgr.Instance ? food.GetTexture() : null, count.ToString(), () => FoodClicked(item));
				}
			}
			else
			{
				CookingIngredient ingredient;
				if (!CookingMgr.Instance.ingredients.TryGetValue(item, out ingredient))
				{
					continue;
				}
				int count = GetAvailableIngredients(item);
				if (count > 0)
				{
					AddCell(item, OTAAssetMgr.Instance ? ingredient.GetTexture() : null, count.ToString(), () => AddIngredient(item));
				}
			}
		}

		if (grid)
		{
			grid.Reposition();
		}
	}

	void AddCell(string cellName, Texture2D icon, string text, EventDelegate.Callback onClick)
	{
		GameObject cell = Utl.NewCell(itemPrefab, grid, transform, cellName, icon, text);
		Utl.Hook(cell, onClick, true);
		cells.Add(cell);
	}

	#endregion
}
