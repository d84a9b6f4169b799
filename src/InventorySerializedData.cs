using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The inventory part of the private save: both currencies, owned accessories and furniture by
/// type, recipes, mining collectibles, outfits and the counts of ingredients and food. It writes
/// itself inline in private.sav through Save and Load, in the order below.
/// </summary>
[Serializable]
public class InventorySerializedData : SerializableData
{
	private const int VERSION = 1;

	public int currency;
	public int premiumCurrency;

	public Dictionary<string, HashSet<string>> ownedAccessories;
	public Dictionary<string, HashSet<string>> ownedFurniture;

	private HashSet<string> ownedRecipes;
	private HashSet<string> ownedMiningCollectibles;
	private HashSet<string> ownedOutfits;

	private Dictionary<string, int> ingredients;
	private Dictionary<string, int> food;

	public InventorySerializedData()
	{
		currency = 0;
		premiumCurrency = 0;
		ownedAccessories = new Dictionary<string, HashSet<string>>();
		ownedFurniture = new Dictionary<string, HashSet<string>>();
		ownedRecipes = new HashSet<string>();
		ownedMiningCollectibles = new HashSet<string>();
		ownedOutfits = new HashSet<string>();
		ingredients = new Dictionary<string, int>();
		food = new Dictionary<string, int>();
	}

	// Recipes
	public void AddRecipe(string recipe)
	{
		ownedRecipes.Add(recipe);
	}

	public bool HasRecipe(string recipe)
	{
		return ownedRecipes.Contains(recipe);
	}

	/// <summary>
	/// The live set, as with the accessory and furniture sets.
	/// </summary>
	public HashSet<string> GetOwnedRecipes()
	{
		return ownedRecipes;
	}

	// Mining collectibles
	public void AddMiningCollectible(string collectible)
	{
		ownedMiningCollectibles.Add(collectible);
	}

	public bool HasMiningCollectible(string collectible)
	{
		return ownedMiningCollectibles.Contains(collectible);
	}

	public HashSet<string> GetOwnedMiningCollectibles()
	{
		return ownedMiningCollectibles;
	}

	// Ingredients and food: a count of zero or less removes the entry, so the views list only
	// what is held.
	public int GetNumIngredients(string ingredient)
	{
		int count;
		return ingredients.TryGetValue(ingredient, out count) ? count : 0;
	}

	public void SetNumIngredients(string ingredient, int count)
	{
		SetCount(ingredients, ingredient, count);
	}

	public int GetNumFood(string foodName)
	{
		int count;
		return food.TryGetValue(foodName, out count) ? count : 0;
	}

	public void SetNumFood(string foodName, int count)
	{
		SetCount(food, foodName, count);
	}

	/// <summary>
	/// A copy: changing it leaves the inventory as it was.
	/// </summary>
	public Dictionary<string, int> GetReadOnlyFood()
	{
		return new Dictionary<string, int>(food);
	}

	public Dictionary<string, int> GetReadOnlyIngredients()
	{
		return new Dictionary<string, int>(ingredients);
	}

	// Outfits
	public bool HasOutfit(string outfit)
	{
		return ownedOutfits.Contains(outfit);
	}

	public void AddOutfit(string outfit)
	{
		ownedOutfits.Add(outfit);
	}

	public HashSet<string> GetOwnedOutfits()
	{
		return ownedOutfits;
	}

	static void SetCount(Dictionary<string, int> counts, string name, int count)
	{
		if (count < 0)
		{
			BeatniksDebugMgr.LogWarning("Inventory count of " + name + " set below zero: " + count);
		}

		if (count > 0)
		{
			counts[name] = count;
		}
		else
		{
			counts.Remove(name);
		}
	}

	/// <summary>
	/// The read order in Load must match this write order field by field.
	/// </summary>
	public override void Save(BinaryWriter s)
	{
		SerializeInt(s, VERSION);
		SerializeInt(s, currency);
		SerializeInt(s, premiumCurrency);
		SerializeStringStringHashSetDict(s, ownedAccessories);
		SerializeStringStringHashSetDict(s, ownedFurniture);
		SerializeStringHashSet(s, ownedRecipes);
		SerializeStringHashSet(s, ownedMiningCollectibles);
		SerializeStringIntDict(s, ingredients);
		SerializeStringIntDict(s, food);
		SerializeStringHashSet(s, ownedOutfits);
	}

	public override void Load(BinaryReader s)
	{
		int version = DeserializeInt(s);
		CheckVersion(version, VERSION, VERSION, "InventorySerializedData");

		currency = DeserializeInt(s);
		premiumCurrency = DeserializeInt(s);
		ownedAccessories = DeserializeStringStringHashSetDict(s);
		ownedFurniture = DeserializeStringStringHashSetDict(s);
		ownedRecipes = DeserializeStringHashSet(s);
		ownedMiningCollectibles = DeserializeStringHashSet(s);
		ingredients = DeserializeStringIntDict(s);
		food = DeserializeStringIntDict(s);
		ownedOutfits = DeserializeStringHashSet(s);
	}
}
