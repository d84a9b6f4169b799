/*
 * Loads the "food" data file into dictionaries of ingredients and foods keyed by name, and matches
 * ingredient lists to recipes. CookingMgr sets a static Instance in Awake and rebuilds both
 * dictionaries in Start when data is finalized and on each OnDataUpdated. The static lookups on
 * CookingFood and CookingIngredient read those dictionaries and log an error for an unknown name.
 * CreateFoodFromIngredients counts names and returns the first food whose recipe equals those
 * counts exactly, else the food named by "garbage_food".
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class CookingFood
{
	public string name;
	/// <summary>
	/// Ingredient name to count; repeats in the data are counted, so (ingredients egg egg milk)
	/// gives egg 2, milk 1.
	/// </summary>
	public Dictionary<string, int> recipe;
	public string tex;
	public float scale;
	/// <summary>
	/// cost and premiumCost come from the "bn" and "bx" entries of the "price" array, 0 when it is
	/// absent.
	/// </summary>
	public int cost;
	public int premiumCost;
	public int tier;

	public int recipeCost;
	public int recipePremiumCost;

	/// <summary>
	/// Kept for later lookups of fullness and rewards.
	/// </summary>
	private DataArray arr;

	public CookingFood(DataArray arr)
	{
		this.arr = arr;
		name = arr.GetString(0);
		// Texture name falls back to the food name.
		tex = arr.GetTaggedString("tex", name);
		scale = arr.GetTaggedFloat("scale", 1);
		tier = arr.GetTaggedInt("tier", 1);

		DataArray ingredients = arr.GetArrayWithTag("ingredients");
		recipe = new Dictionary<string, int>();
		if (ingredients != null)
		{
			// Node 0 is the tag, so items start at 1.
			for (int i = 1; i < ingredients.GetNumNodes(); ++i)
			{
				string ingredient = ingredients.GetString(i);
				int foundCount;
				if (recipe.TryGetValue(ingredient, out foundCount))
				{
					recipe[ingredient] = foundCount + 1;
				}
				else
				{
					recipe[ingredient] = 1;
				}
			}
		}

		DataArray foodPriceCost = arr.GetArrayWithTag("price");
		if (foodPriceCost == null)
		{
			cost = 0;
			premiumCost = 0;
		}
		else
		{
			cost = foodPriceCost.GetTaggedInt("bn", 0);
			premiumCost = foodPriceCost.GetTaggedInt("bx", 0);
		}

		DataArray recipePriceCost = arr.GetArrayWithTag ("recipe_price");
		if (recipePriceCost == null)
		{
			recipeCost = 0;
			recipePremiumCost = 0;
		}
		else
		{
			recipeCost = recipePriceCost.GetTaggedInt("bn", 0);
			recipePremiumCost = recipePriceCost.GetTaggedInt("bx", 0);
		}

	}

	public Texture2D GetTexture()
	{
		Texture2D tex2d = OTAAssetMgr.Instance.GetAsset<Texture2D>("cooking", tex);

		if (tex2d == null)
		{
			BeatniksDebugMgr.LogError("Can't get icon for unknown food " + name, BeatniksDebugMgr.Context.kCooking);
		}

		return tex2d;
	}

	public float GetScale()
	{
		return scale;
	}

	/// <summary>
	/// Exact count match: both must have the same names and equal counts, so egg 1, milk 1 does not
	/// make a recipe of egg 2, milk 1.
	/// </summary>
	public bool IsMadeByIngredients(Dictionary<string, int> ingredients)
	{
		if (recipe.Count != ingredients.Count)
		{
			return false;
		}

		// A food without a recipe never matches, even an empty ingredient list.
		if (recipe.Count == 0)
		{
			return false;
		}

		foreach (KeyValuePair<string, int> kvp in recipe)
		{
			int ingredientCount;
			if (!ingredients.TryGetValue(kvp.Key, out ingredientCount))
			{
				return false;
			}

			if (ingredientCount != kvp.Value)
			{
				return false;
			}
		}

		return true;
	}

	//Retrieves a configured dta value for fullness
	public float GetFullnessPoints()
	{
		// With no default, a missing tag logs an error and gives −1.
		return arr.GetTaggedFloat("fullness");
	}

	//Redeems the played rewards.
	public void RedeemRewards()
	{
		DataArray configRewards = arr.GetArrayWithTag("rewards");
		if (configRewards == null)
		{
			return;
		}

		// Every call builds the rewards from node 1 onward and awards each at once.
		for (int i = 1; i < configRewards.GetNumNodes(); ++i)
		{
			DataArray config = configRewards.GetArray(i);
			TaskReward reward = TaskReward.RewardFromDta(config);
			reward.Award();
		}
	}

	//Redeems the played rewards.
	public void RedeemBuffedRewards()
	{
		// Same as RedeemRewards, reading "buff_rewards".
		DataArray configRewards = arr.GetArrayWithTag("buff_rewards");
		if (configRewards == null)
		{
			return;
		}

		for (int i = 1; i < configRewards.GetNumNodes(); ++i)
		{
			DataArray config = configRewards.GetArray(i);
			TaskReward reward = TaskReward.RewardFromDta(config);
			reward.Award();
		}
	}

	//Redeems the played rewards.
	public void RedeemCraftRewards()
	{
		// Same as RedeemRewards, reading "craft_rewards".
		DataArray configRewards = arr.GetArrayWithTag("craft_rewards");
		if (configRewards == null)
		{
			return;
		}

		for (int i = 1; i < configRewards.GetNumNodes(); ++i)
		{
			DataArray config = configRewards.GetArray(i);
			TaskReward reward = TaskReward.RewardFromDta(config);
			reward.Award();
		}
	}

	public bool HasRecipe()
	{
		return recipe.Count != 0;
	}

	public static Texture2D GetIcon(string name)
	{
		CookingFood food;
		if (CookingMgr.Instance.food.TryGetValue(name, out food))
		{
			return food.GetTexture();
		}
		else
		{
			BeatniksDebugMgr.LogError("Can't get icon for unknown food " + name, BeatniksDebugMgr.Context.kCooking);
			return null;
		}
	}

	//Static, but all others are instance functions.
	public static CookingFood GetFood(string name)
	{
		CookingFood food;
		if (CookingMgr.Instance.food.TryGetValue(name, out food))
		{
			return food;
		}
		else
		{
			BeatniksDebugMgr.LogError("Can't find food " + name, BeatniksDebugMgr.Context.kCooking);
			return null;
		}
	}

	public string GetDescriptionString()
	{
		return TextDataMgr.Instance.GetString(name + "_desc");
	}

	public string GetBuffedDescriptionString()
	{
		// Uses the same text key as GetBuffString.
		return GetBuffString();
	}

	public string GetBuffString()
	{
		return TextDataMgr.Instance.GetString(name + "_buff_desc");
	}

	public string GetNameString()
	{
		return TextDataMgr.Instance.GetString(name + "_name");
	}
}

public class CookingIngredient
{
	public string name;
	public string tex;
	public int cost;
	public int premiumCost;

	public CookingIngredient(DataArray arr)
	{
		name = arr.GetString(0);
		tex = arr.GetTaggedString("tex", name);

		// Same price layout as CookingFood, defaulting to 0.
		DataArray priceCost = arr.GetArrayWithTag("price");
		if (priceCost == null)
		{
			cost = 0;
			premiumCost = 0;
		}
		else
		{
			cost = priceCost.GetTaggedInt("bn", 0);
			premiumCost = priceCost.GetTaggedInt("bx", 0);
		}
	}

	public Texture2D GetTexture()
	{
		Texture2D tex2d = OTAAssetMgr.Instance.GetAsset<Texture2D>("cooking", tex);

		if (tex2d == null)
		{
			BeatniksDebugMgr.LogError("Can't get icon for unknown food " + name, BeatniksDebugMgr.Context.kCooking);
		}

		return tex2d;
	}


	//Static, but all others are instance functions.
	public static Texture2D GetIcon(string name)
	{
		CookingIngredient ingredient;
		if (CookingMgr.Instance.ingredients.TryGetValue(name, out ingredient))
		{
			return ingredient.GetTexture();
		}
		else
		{
			BeatniksDebugMgr.LogError("Can't get icon for unknown ingredient " + name, BeatniksDebugMgr.Context.kCooking);
			return null;
		}
	}

	//Static, but all others are instance functions.
	public static CookingIngredient GetIngredient(string name)
	{
		CookingIngredient food;
		if (CookingMgr.Instance.ingredients.TryGetValue(name, out food))
		{
			return food;
		}
		else
		{
			BeatniksDebugMgr.LogError("Can't find ingredient " + name, BeatniksDebugMgr.Context.kCooking);
			return null;
		}
	}

	public string GetDescriptionString()
	{
		return TextDataMgr.Instance.GetString(name + "_desc");
	}

	public string GetNameString()
	{
		return TextDataMgr.Instance.GetString(name + "_name");
	}
}

public class CookingMgr : MonoBehaviour
{

	/// <summary>
	/// LoadConfig replaces these with new dictionaries, so read them through Instance rather than
	/// keeping a reference.
	/// </summary>
	[HideInInspector]
	public Dictionary<string, CookingFood> food;
	[HideInInspector]
	public Dictionary<string, CookingIngredient> ingredients;

	public static CookingMgr Instance { get; private set; }

	void Awake()
	{
		// OnDestroy clears Instance only if it still points to this object.
		Instance = this;
	}

	void Start()
	{
		DataMgr.Instance.OnDataUpdated += Instance_OnDataUpdated;

		// If data is not yet finalized, both dictionaries stay null until OnDataUpdated.
		if (DataMgr.Instance.hasFinalized)
		{
			LoadConfig();
		}
	}

	void OnDestroy()
	{
		if (DataMgr.Instance != null)
		{
			DataMgr.Instance.OnDataUpdated -= Instance_OnDataUpdated;
		}
		if (Instance == this)
		{
			Instance = null;
		}
	}

	void Instance_OnDataUpdated(object sender, EventArgs e)
	{
		LoadConfig();
	}

	/// <summary>
	/// A later entry with the same name overwrites an earlier one.
	/// </summary>
	void LoadConfig()
	{
		DataArray configArr = DataMgr.Instance.GetFileArray("food");

		ingredients = new Dictionary<string, CookingIngredient>();
		DataArray ingredientArr = configArr.GetArrayWithTag("ingredients");
		for (int i = 1; i < ingredientArr.GetNumNodes(); ++i)
		{
			DataArray arr = ingredientArr.GetArray(i);
			CookingIngredient ing = new CookingIngredient(arr);
			ingredients[ing.name] = ing;
		}

		food = new Dictionary<string, CookingFood>();
		DataArray foodArr = configArr.GetArrayWithTag("food");
		for (int i = 1; i < foodArr.GetNumNodes(); ++i)
		{
			CookingFood thisFood = new CookingFood(foodArr.GetArray(i));
			food[thisFood.name] = thisFood;
		}
	}

	public CookingFood CreateFoodFromIngredients(string[] ingredients)
	{
		// Turns the name list into counts so it can be compared with recipes.
		Dictionary<string, int> ingredientCounts = new Dictionary<string, int>();
		for (int i = 0; i < ingredients.Length; ++i)
		{
			int foundCount;
			if (ingredientCounts.TryGetValue(ingredients[i], out foundCount))
			{
				ingredientCounts[ingredients[i]] = foundCount + 1;
			}
			else
			{
				ingredientCounts[ingredients[i]] = 1;
			}
		}

		// Returns the first match in dictionary enumeration order.
		foreach (CookingFood food in food.Values)
		{
			if (food.IsMadeByIngredients(ingredientCounts))
			{
				return food;
			}
		}

		return GetGarbageFood();
	}

	public CookingFood GetGarbageFood()
	{
		// Throws if the configured garbage name is not a key in food.
		return food[GetGarbageFoodName()];
	}

	public string GetGarbageFoodName()
	{
		// The file is read again on each call.
		DataArray configArr = DataMgr.Instance.GetFileArray("food");
		return configArr.GetTaggedString("garbage_food");
	}
}
