using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The food store's panel, with three tabs: "food" and "ingredients" sell what the "food" data
/// prices (price (bn n) (bx n)) and has unlocked by level, "recipes" sells the recipes not yet
/// owned (recipe_price). Picking an item raises the tab's *Selected event (string.Empty when the
/// selection is cleared); the buy button pays through InventoryMgr, adds the item and raises
/// OnFoodBuy or OnIngredientBuy.
/// </summary>
public class FoodStoreInventoryUI : MonoBehaviour
{
	public static event Action<string> OnFoodSelected;
	public static event Action<string> OnIngredientSelected;
	public static event Action<string> OnRecipeSelected;
	public static event Action<string> OnFoodBuy;
	public static event Action<string> OnIngredientBuy;

	const string kFoodTab = "food";
	const string kIngredientsTab = "ingredients";
	const string kRecipesTab = "recipes";

	public UIGrid grid;
	public GameObject itemPrefab;
	public GameObject foodTabButton;
	public GameObject ingredientsTabButton;
	public GameObject recipesTabButton;
	public GameObject buyButton;
	public UILabel descriptionLabel;

	private string selectedTab = kFoodTab;
	private string selected = string.Empty;
	private List<GameObject> cells = new List<GameObject>();

	void Start()
	{
		if (foodTabButton)
		{
			Utl.Hook(foodTabButton, () => SwitchToNamedTab(kFoodTab), false);
		}
		if (ingredientsTabButton)
		{
			Utl.Hook(ingredientsTabButton, () => SwitchToNamedTab(kIngredientsTab), false);
		}
		if (recipesTabButton)
		{
			Utl.Hook(recipesTabButton, () => SwitchToNamedTab(kRecipesTab), false);
		}
		if (buyButton)
		{
			Utl.Hook(buyButton, BuyClicked, false);
		}
		Refresh();
	}

	public string GetSelectedTabName()
	{
		return selectedTab;
	}

	public string GetSelectedName()
	{
		return selected;
	}

	public void SwitchToNamedTab(string tabName)
	{
		if (tabName != kFoodTab && tabName != kIngredientsTab && tabName != kRecipesTab)
		{
			BeatniksDebugMgr.LogError("Unknown food store tab " + tabName);
			return;
		}
		if (tabName == selectedTab)
		{
			return;
		}
		ClearSelection();
		selectedTab = tabName;
		Refresh();
	}

	/// <summary>
	/// Selects an item of the open tab, as a tap on its cell does.
	/// </summary>
	public void SelectNamedElement(string itemName)
	{
		selected = itemName;
		RaiseSelected(itemName);
		Refresh();
	}

	public void ClearSelection()
	{
		if (selected == string.Empty)
		{
			return;
		}
		selected = string.Empty;
		RaiseSelected(string.Empty);
		Refresh();
	}

	void RaiseSelected(string itemName)
	{
		Action<string> handler = selectedTab == kFoodTab ? OnFoodSelected : selectedTab == kIngredientsTab ? OnIngredientSelected : OnRecipeSelected;
		if (handler != null)
		{
			handler(itemName);
		}
	}

	/// <summary>
	/// Buys the selected item: a dish or an ingredient stays selected for another purchase, a
	/// recipe leaves the list. Without the money the need-money dialog opens.
	/// </summary>
	public void BuyClicked()
	{
		if (selected == string.Empty)
		{
			return;
		}
		string itemName = selected;

		if (selectedTab == kIngredientsTab)
		{
			CookingIngredient ingredient = CookingIngredient.GetIngredient(itemName);
			if (ingredient == null || !Pay(ingredient.cost, ingredient.premiumCost))
			{
				return;
			}
			InventoryMgr.Instance.ModifyNumIngredients(itemName, 1);
			if (OnIngredientBuy != null)
			{
				OnIngredientBuy(itemName);
			}
		}
		else
		{
			CookingFood food = CookingFood.GetFood(itemName);
			if (food == null)
			{
				return;
			}
			if (selectedTab == kFoodTab)
			{
				if (!Pay(food.cost, food.premiumCost))
				{
					return;
				}
				InventoryMgr.Instance.ModifyNumFood(itemName, 1);
				if (OnFoodBuy != null)
				{
					OnFoodBuy(itemName);
				}
			}
			else
			{
				if (!Pay(food.recipeCost, food.recipePremiumCost))
				{
					return;
				}
				InventoryMgr.Instance.AddRecipe(itemName);
				ClearSelection();
			}
		}
		Refresh();
	}

	/// <summary>
	/// A price in beatnickels is paid in them, otherwise the premium price in beatbux.
	/// </summary>
	bool Pay(int cost, int premiumCost)
	{
		bool premium = cost <= 0;
		int price = premium ? premiumCost : cost;
		int held = premium ? InventoryMgr.Instance.GetPremiumCurrency() : InventoryMgr.Instance.GetCurrency();
		if (held < price)
		{
			if (PopupMgr.Instance)
			{
				PopupMgr.Instance.CreateNeedMoneyDialog();
			}
			return false;
		}
		if (premium)
		{
			InventoryMgr.Instance.SpendPremiumCurrency(price);
		}
		else
		{
			InventoryMgr.Instance.SpendCurrency(price);
		}
		return true;
	}

	static bool IsUnlocked(Dictionary<string, int> unlockLevels, string itemName)
	{
		if (CheatMgr.allUnlocked)
		{
			return true;
		}
		if (!XPMgr.Instance || unlockLevels == null)
		{
			return false;
		}
		int level;
		return !unlockLevels.TryGetValue(itemName, out level) || XPMgr.Instance.GetCurrentBeatnikLevel() >= level;
	}

	static string PriceText(int cost, int premiumCost)
	{
		return (cost > 0 ? cost : premiumCost).ToString();
	}

	/// <summary>
	/// Rebuilds the cells of the open tab, one per item for sale, named for the item and showing
	/// its price.
	/// </summary>
	public void Refresh()
	{
		Utl.ClearCells(cells);
		if (!CookingMgr.Instance || CookingMgr.Instance.food == null || !XPMgr.Instance)
		{
			return;
		}

		if (selectedTab == kIngredientsTab)
		{
			foreach (CookingIngredient ingredient in CookingMgr.Instance.ingredients.Values)
			{
				if ((ingredient.cost > 0 || ingredient.premiumCost > 0) && IsUnlocked(XPMgr.Instance.ingredientUnlockLevels, ingredient.name))
				{
					AddCell(ingredient.name, OTAAssetMgr.Instance ? ingredient.GetTexture() : null, PriceText(ingredient.cost, ingredient.premiumCost));
				}
			}
		}
		else
		{
			string garbage = CookingMgr.Instance.GetGarbageFoodName();
			foreach (CookingFood food in CookingMgr.Instance.food.Values)
			{
				if (food.name == garbage)
				{
					continue;
				}
				if (selectedTab == kFoodTab)
				{
					if ((food.cost > 0 || food.premiumCost > 0) && IsUnlocked(XPMgr.Instance.foodUnlockLevels, food.name))
					{
						AddCell(food.name, OTAAssetMgr.Instance ? food.GetTexture() : null, PriceText(food.cost, food.premiumCost));
					}
				}
				else if (food.HasRecipe() && (food.recipeCost > 0 || food.recipePremiumCost > 0) &&
					!InventoryMgr.Instance.HasRecipe(food.name) && IsUnlocked(XPMgr.Instance.recipeUnlockLevels, food.name))
				{
					AddCell(food.name, OTAAssetMgr.Instance ? food.GetTexture() : null, PriceText(food.recipeCost, food.recipePremiumCost));
				}
			}
		}

		if (buyButton)
		{
			buyButton.SetActive(selected != string.Empty);
		}
		if (descriptionLabel)
		{
			descriptionLabel.text = GetDescription();
		}
		if (grid)
		{
			grid.Reposition();
		}
	}

	string GetDescription()
	{
		if (selected == string.Empty)
		{
			return string.Empty;
		}
		if (selectedTab == kIngredientsTab)
		{
			CookingIngredient ingredient = CookingIngredient.GetIngredient(selected);
			return ingredient == null ? string.Empty : ingredient.GetDescriptionString();
		}
		CookingFood food = CookingFood.GetFood(selected);
		if (food == null)
		{
			return string.Empty;
		}
		return selectedTab == kRecipesTab ? food.GetBuffString() : food.GetDescriptionString();
	}

	void AddCell(string itemName, Texture2D icon, string text)
	{
		GameObject cell = Utl.NewCell(itemPrefab, grid, transform, itemName, icon, text);
		Utl.Hook(cell, () => SelectNamedElement(itemName), true);
		cells.Add(cell);
	}
}
