/*
 * Keeps the player's inventory as a single scene component: both currencies, accessories,
 * furniture, recipes, mining collectibles, ingredients, food and outfits. Most members pass
 * through to the InventorySerializedData taken from SaveData. Start reads tuning values from the
 * "global" data file and subscribes to data reloads, save loads, countdown timers and music-time
 * credits. Credited music time becomes beatnickels, which are multiplied by the food and perma
 * buffs. Only the currency getters and AddCurrency accept a null inventoryData; every other member
 * needs SetInventoryFromSave or SetData to have run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InventoryMgr : MonoBehaviour 
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy only while it still points at this object, so the
	/// newest instance to wake is the one returned.
	/// </summary>
	public static InventoryMgr Instance { get; private set; }
    /// <summary>
    /// Used both as a TimeMgr timer name and as the buff key for GetBuffVal and GetBuffTime.
    /// </summary>
    const string kBNFoodBuff = "bn_multiplier_food_buff";
    /// <summary>
    /// Key of a boolean local save value; when it is true, GetCurrencyMultiplier applies
    /// bnPermaBuffAmount.
    /// </summary>
    const string kBNPermaBuff = "bn_perma_buff";
	
	//reference to inventory data
	private InventorySerializedData inventoryData = null;
    
    /// <summary>
    /// Each of these handlers is invoked with (this, null) after the matching data changes.
    /// </summary>
    public DefaultHandler OnCurrencyUpdated;
    public DefaultHandler OnPremiumCurrencyUpdated;
    public DefaultHandler OnNumIngredientsUpdated;
    public DefaultHandler OnNumFoodsUpdated;
    /// <summary>
    /// Raised only by AddRecipe, with the recipe string.
    /// </summary>
    public event Action<string> OnRecipeAdded;
    
    /// <summary>
    /// Reciprocal of the configured "music_seconds_per_bn"; for example, 4 seconds per beatnickel
    /// gives 0.25.
    /// </summary>
    float beatnickelsPerMusicSecond;
    /// <summary>
    /// Fraction of a beatnickel carried between music credits so that short credits are not lost.
    /// </summary>
    float partialBeatnickelProgress = 0f;
    /// <summary>
    /// 1 means no food buff; it is set from the buff value while the food-buff timer runs.
    /// </summary>
    int foodBuffAmt = 1;
    /// <summary>
    /// Placeholder until LoadConfig reads "bn_perma_buff_amount".
    /// </summary>
    int bnPermaBuffAmount = 2;
	
	void Awake()
	{
		Instance = this;
	}
	
	// Use this for initialization
	public void Start () 
	{
        partialBeatnickelProgress = 0f;
        LoadConfig();

        // Rereads the config whenever the data files reload.
        DataMgr.Instance.OnDataUpdated += Instance_OnDataUpdated;
        
		SaveData.Instance.OnDataLoaded += Instance_OnDataLoaded;
		
		//$HACK: If the save-data is already loaded, we just manually call the delegate
		if (SaveData.Instance.hasLoaded)
		{
			// OnDataLoaded will not fire again once loading is done, so without this call
			// inventoryData would stay null.
			SetInventoryFromSave();
		}

        // TimeMgr and SongCreditor are optional; if either is absent, that source of buff changes
        // or beatnickel earnings does nothing.
        if (TimeMgr.Instance)
        {
            TimeMgr.Instance.OnCountdownTimerStarted += Instance_OnCountdownTimerStarted;
            TimeMgr.Instance.OnCountdownTimerComplete += Instance_OnCountdownTimerComplete;
        }

        if (SongCreditor.Instance)
        {
            SongCreditor.Instance.OnCreditMusicTime += Instance_OnCreditMusicTime;
        }
	}
    /// <summary>
    /// Unsubscribes from each singleton so the destroyed component is not called back.
    /// </summary>
    private void OnDestroy()
    {
        if (DataMgr.Instance != null)
        {
            DataMgr.Instance.OnDataUpdated -= Instance_OnDataUpdated;
        }
        if (SaveData.Instance != null)
        {
            SaveData.Instance.OnDataLoaded -= Instance_OnDataLoaded;
        }
        if (TimeMgr.Instance != null)
        {
            TimeMgr.Instance.OnCountdownTimerStarted -= Instance_OnCountdownTimerStarted;
            TimeMgr.Instance.OnCountdownTimerComplete -= Instance_OnCountdownTimerComplete;
        }
        if (SongCreditor.Instance != null)
        {
            SongCreditor.Instance.OnCreditMusicTime -= Instance_OnCreditMusicTime;
        }

        if (InventoryMgr.Instance == this)
        {
            InventoryMgr.Instance = null;
        }
    }
	
	void Instance_OnCountdownTimerStarted(object o, string timer)
	{
		if (timer == kBNFoodBuff)
		{
			// The float buff value is truncated by the cast, so 2.5 gives a multiplier of 2. A
			// missing value defaults to 1.
			foodBuffAmt = (int)SaveData.Instance.GetPrivateData().GetLocalData().GetBuffVal(kBNFoodBuff, 1f);
		}
	}
	
	void Instance_OnCountdownTimerComplete(object o, string timer)
	{
		if (timer == kBNFoodBuff)
		{
			foodBuffAmt = 1;
		}
	}

    void Instance_OnDataUpdated(object sender, EventArgs e)
    {
        LoadConfig();
    }


    void LoadConfig()
    {

        // The tagged value must be non-zero, because it is used as a divisor.
        beatnickelsPerMusicSecond = 1f / DataMgr.Instance.GetFileArray("global").GetTaggedFloat("music_seconds_per_bn");

        bnPermaBuffAmount = DataMgr.Instance.GetFileArray("global").GetTaggedInt("bn_perma_buff_amount");

    }


   	void Instance_OnDataLoaded (object sender, System.EventArgs e)
	{
		SetInventoryFromSave();
	}
	
	void SetInventoryFromSave()
	{
        if (SaveData.Instance)
        {
            // Restores a buff saved from an earlier session only if time remains on it; otherwise
            // foodBuffAmt keeps its current value.
            if (SaveData.Instance.GetPrivateData().GetLocalData().GetBuffTime(kBNFoodBuff) > 0)
            {
                foodBuffAmt = (int)SaveData.Instance.GetPrivateData().GetLocalData().GetBuffVal(kBNFoodBuff, 1);
            }
        }
	
		inventoryData = SaveData.Instance.GetPrivateData().GetInventoryData();
		
		//$KLUDGE  The names of these are kind of backwards from what they do, but effectively we're
		//just pass the fact of whether or not the save data is "fresh" as a flag to know whether
		//to initially grant food
		GrantInitialInventory(SaveData.Instance.GetPrivateData().IsFreshData());
	}
	
	//Function exists for the sole purpose of seeing if we're dumping a bunch of food or stuff
	//into our inventory on a new character.
	void GrantInitialInventory(bool firstTime)
	{
        // In each list, node 0 is the tag, so the loops below start at 1. Each entry is a type
        // followed by one or more item names.
        DataArray inventoryFile = DataMgr.Instance.GetFileArray("inventory");
		DataArray initialInventory = inventoryFile.GetArrayWithTag("starting_inventory");

		// 1. accessories
		DataArray accessories = initialInventory .GetArrayWithTag("accessories");
		if (accessories != null)
		{
			// For example, the entry ("hat", "cap", "beret") grants cap and beret under the type
			// hat.
			for (int i = 1; i < accessories.GetNumNodes(); i++)
			{
				DataArray pair = accessories.GetArray(i);
				string type = pair.GetString(0);
				for (int j = 1; j < pair.GetNumNodes(); j++)
				{
					string accessoryName = pair.GetString(j);
					// Accessories and furniture are granted on every load, so starting items added
					// later still reach old saves. The Has check skips items already owned, which
					// avoids the duplicate warning.
					if (!HasAccessory(type, accessoryName))
					{
						AcquireAccessory(type, accessoryName);
					}
				}
			}
		}
		
		// 2. furniture
		DataArray furniture = initialInventory.GetArrayWithTag("furniture");
		if (furniture != null)
		{
			for (int i = 1; i < furniture.GetNumNodes(); i++)
			{
				DataArray pair = furniture.GetArray(i);
				string type = pair.GetString(0);
				for (int j = 1; j < pair.GetNumNodes(); j++)
				{
					string furnitureName = pair.GetString(j);
					if (!HasFurniture(type, furnitureName))
					{
						AcquireFurniture(type, furnitureName);
					}
				}
			}
		}
		
		//3. food grants are risky business
		if (firstTime)
		{
			// Food counts are added rather than set, so granting food on every load would stack.
			// It is granted only when the save is fresh.
			DataArray food = initialInventory.GetArrayWithTag("food");
			if (food != null)
			{
				for (int i = 1; i < food.GetNumNodes(); i++)
				{
					DataArray pair = food.GetArray(i);
					string unprefixed = pair.GetString(0);
					// Each entry is (food name, count). Every entry raises OnNumFoodsUpdated
					// through ModifyNumFood.
					int count = pair.GetInt(1);
					ModifyNumFood(unprefixed, count);
				}
			}
		}
	}
	
	void Instance_OnCreditMusicTime(object sender, float secondsElapsed)
	{
		// Zero and negative credits are ignored, so the carried fraction never goes down.
		if (secondsElapsed <= 0)
		{
			return;
		}
		
		partialBeatnickelProgress += beatnickelsPerMusicSecond * secondsElapsed;
		
		// For example, at 0.25 per second with 0.5 carried, a 7-second credit gives 2.25; 2
		// beatnickels are added and 0.25 is kept.
		int beatnickelsToAdd = Mathf.FloorToInt(partialBeatnickelProgress);
		partialBeatnickelProgress -= beatnickelsToAdd;
		
		if (beatnickelsToAdd > 0)
		{
			// The buff multiplier is applied to this amount.
			AddCurrency(beatnickelsToAdd);
		}
	}

	// Update is called once per frame
	public void Update() 
	{
		
	}
	
	/// <summary>
	/// Replaces the inventory without granting starting items. It raises only the two currency
	/// callbacks, not the ingredient or food callbacks.
	/// </summary>
	public void SetData(InventorySerializedData data)
	{
		inventoryData = data;
		
		if (OnCurrencyUpdated != null)
			OnCurrencyUpdated(this, null);
		
		if (OnPremiumCurrencyUpdated != null)
			OnPremiumCurrencyUpdated(this, null);
	}
	
	//currency
	public int GetCurrency()
	{
		return inventoryData != null ? inventoryData.currency : 0;
	}
	
	public void AddCurrency(int currencyToAdd, bool buffAffects = true)
	{
		if (currencyToAdd < 0)
			BeatniksDebugMgr.LogWarning("Adding negative currency...");
		
		if (inventoryData == null)
		{
			BeatniksDebugMgr.LogWarning("No inventory data set :(");
			return;
		}
		
		// For example, a food buff of 2 and a perma buff of 2 turn an add of 5 into 20.
		if (buffAffects)
			inventoryData.currency += currencyToAdd * GetCurrencyMultiplier();
		else
			inventoryData.currency +=  currencyToAdd;
		
		// A negative add can never leave the balance below zero.
		inventoryData.currency = Mathf.Max(inventoryData.currency, 0);
		
		if (OnCurrencyUpdated != null)
			OnCurrencyUpdated(this, null);

        // The stat records the amount before the multiplier, and got_a_beatnickel is set for any
        // call that reaches this point.
        SaveData.Instance.GetPrivateData().GetLocalData().ModifyValue("currency_earned", currencyToAdd);
        SaveData.Instance.GetPrivateData().GetLocalData().SetValue("got_a_beatnickel", true);
        SaveData.Instance.DataDirtied();
	}
	
	public void SpendCurrency(int currencyToSpend)
	{
		if (currencyToSpend < 0)
			BeatniksDebugMgr.LogWarning("Spending negative currency...");
		
		// Overspending is not refused. The balance is clamped to zero and a warning is logged.
		inventoryData.currency -= currencyToSpend;
		
		if (inventoryData.currency < 0)
		{
			BeatniksDebugMgr.LogWarning("Spent more currency than you own...");
			inventoryData.currency = 0;
		}
		
		if (OnCurrencyUpdated != null)
			OnCurrencyUpdated(this, null);

        // Records the requested amount, even when the clamp kept less from being taken.
        SaveData.Instance.GetPrivateData().GetLocalData().ModifyValue("currency_spent", currencyToSpend);

        SaveData.Instance.DataDirtied();
	}
   
	//some foods may multiply countelapsed by some amount
	public int GetCurrencyMultiplier()
	{
        bool hasPermaBuff = SaveData.Instance.GetPrivateData().GetLocalData().GetValue(kBNPermaBuff, false);

        // Multiplies the food and perma buffs; for example, a food buff of 3 with the perma buff
        // owned and an amount of 2 gives 6.
        int currentPermaValue = hasPermaBuff ? bnPermaBuffAmount : 1;
        int multiplier = foodBuffAmt * currentPermaValue;

        return multiplier;
	}
	
	//premium currency
	public int GetPremiumCurrency()
	{
		return inventoryData != null ? inventoryData.premiumCurrency : 0;
	}
	
	public void AddPremiumCurrency(int currencyToAdd)
	{
		if (currencyToAdd < 0)
			BeatniksDebugMgr.LogWarning("Adding negative premium currency...");
		
		// Premium currency has no buff multiplier.
		inventoryData.premiumCurrency += currencyToAdd;
		inventoryData.premiumCurrency = Mathf.Max(inventoryData.premiumCurrency, 0);
		
		if (OnPremiumCurrencyUpdated != null)
			OnPremiumCurrencyUpdated(this, null);

        SaveData.Instance.GetPrivateData().GetLocalData().ModifyValue("premium_currency_earned", currencyToAdd);

		SaveData.Instance.DataDirtied();
	}
	
	public void SpendPremiumCurrency(int currencyToSpend)
	{
		if (currencyToSpend < 0)
			BeatniksDebugMgr.LogWarning("Spending negative premium currency...");
		
		inventoryData.premiumCurrency -= currencyToSpend;
		
		if (inventoryData.premiumCurrency < 0)
		{
			BeatniksDebugMgr.LogWarning("Spent more premium currency than you own...");
			inventoryData.premiumCurrency = 0;
		}
		
		if (OnPremiumCurrencyUpdated != null)
			OnPremiumCurrencyUpdated(this, null);

        SaveData.Instance.GetPrivateData().GetLocalData().ModifyValue("premium_currency_spent", currencyToSpend);

		SaveData.Instance.DataDirtied();
	}
	

	//Two-tier string: type, name
	public bool HasAccessory(string type, string name)
	{
		// A type with no set yet counts as owning nothing.
		if (!inventoryData.ownedAccessories.ContainsKey(type))
		{
			return false;
		}
		return inventoryData.ownedAccessories[type].Contains(name);
	}

	//Gives a specific accessory to the player
	public void AcquireAccessory(string type, string name)
	{
		if (HasAccessory(type, name))
		{
			BeatniksDebugMgr.LogWarning("Accessory " + name + " already owned");
			return;
		}
		
		if (!inventoryData.ownedAccessories.ContainsKey(type))
		{
			// A type's set is created the first time an item of that type is acquired.
			inventoryData.ownedAccessories[type] = new HashSet<string>();
		}
		
		inventoryData.ownedAccessories[type].Add(name);

        // Raises no callback and does not dirty the save; only the ownership stat is incremented.
        SaveData.Instance.GetPrivateData().GetLocalData().ModifyValue("owned_clothing", 1);
	}

	//Gets the list of accessory of a given type the player has access to.
	public HashSet<string> GetOwnedAccessories(string type)
	{
		if (!inventoryData.ownedAccessories.ContainsKey(type))
		{
			// The new empty set is stored. Because the dictionary holds the set itself, callers
			// that change the returned set change the inventory.
			inventoryData.ownedAccessories[type] = new HashSet<string>();
		}
		
		return inventoryData.ownedAccessories[type];
	}
	
	public bool HasFurniture(string type, string name)
	{
		if (!inventoryData.ownedFurniture.ContainsKey(type))
		{
			return false;
		}
		return inventoryData.ownedFurniture[type].Contains(name);
	}
	
	public void AcquireFurniture(string type, string name)
	{
		if (HasFurniture(type, name))
		{
			BeatniksDebugMgr.LogWarning("Furniture " + name + " already owned");
			return;
		}
		
		if (!inventoryData.ownedFurniture.ContainsKey(type))
		{
			inventoryData.ownedFurniture[type] = new HashSet<string>();
		}
		
		inventoryData.ownedFurniture[type].Add(name);

        // Like accessories, a new piece of furniture only increments a stat; no callback is
        // raised.
        SaveData.Instance.GetPrivateData().GetLocalData().ModifyValue("owned_furniture", 1);
	}

	//Gets the list of furniture of a given type the player has access to.
	public HashSet<string> GetOwnedFurniture(string type)
	{
		if (!inventoryData.ownedFurniture.ContainsKey(type))
		{
			// Same lazy creation as GetOwnedAccessories; the returned set is the stored one.
			inventoryData.ownedFurniture[type] = new HashSet<string>();
		}
		
		return inventoryData.ownedFurniture[type];
	}

	//"recipes"/foods/crafting ingredients
	public void AddRecipe(string r)
	{
		inventoryData.AddRecipe(r);
		if (OnRecipeAdded != null)
		{
			OnRecipeAdded(r);
		}
	}

	public bool HasRecipe(string r)
	{
		return inventoryData.HasRecipe(r);
	}

	public HashSet<string> GetOwnedRecipes()
	{
		return inventoryData.GetOwnedRecipes();
	}

	//mining collectibles
	public void AddMiningCollectible(string mc)
	{
		// Mining collectibles and outfits raise no callback.
		inventoryData.AddMiningCollectible(mc);
	}

	public bool HasMiningCollectible(string mc)
	{
		return inventoryData.HasMiningCollectible(mc);
	}

	public HashSet<string> GetOwnedMiningCollectibles()
	{
		return inventoryData.GetOwnedMiningCollectibles();
	}

	public int GetNumIngredients(string ingredient)
	{
		return inventoryData.GetNumIngredients(ingredient);
	}

	public void SetNumIngredients(string ingredient, int count)
	{
		inventoryData.SetNumIngredients(ingredient, count);
		
		if (OnNumIngredientsUpdated != null)
			OnNumIngredientsUpdated(this, null);
	}

	public void ModifyNumIngredients(string ingredient, int delta)
	{
		// Reads the current count and writes back the count plus delta; any handling of negative
		// results is left to SetNumIngredients.
		inventoryData.SetNumIngredients(ingredient, inventoryData.GetNumIngredients(ingredient) + delta);
		
		if (OnNumIngredientsUpdated != null)
			OnNumIngredientsUpdated(this, null);
	}

	public int GetNumFood(string food)
	{
		return inventoryData.GetNumFood(food);
	}

	public void SetNumFood(string food, int count)
	{
		inventoryData.SetNumFood(food, count);
		
		if (OnNumFoodsUpdated != null)
			OnNumFoodsUpdated(this, null);
	}

	public void ModifyNumFood(string food, int delta)
	{
		// Same read-modify-write as ModifyNumIngredients, raising OnNumFoodsUpdated afterwards.
		inventoryData.SetNumFood(food, inventoryData.GetNumFood(food) + delta);
		
		if (OnNumFoodsUpdated != null)
			OnNumFoodsUpdated(this, null);
	}

	public Dictionary<string, int> GetReadOnlyFood()
	{
		return inventoryData.GetReadOnlyFood();
	}

	public Dictionary<string, int> GetReadOnlyIngredients()
	{
		return inventoryData.GetReadOnlyIngredients();
	}

	//outfits
	public bool HasOutfit(string name)
	{
		return inventoryData.HasOutfit(name);
	}

	public void AddOutfit(string name)
	{
		inventoryData.AddOutfit(name);
	}

	public HashSet<string> GetOwnedOutfits()
	{
		return inventoryData.GetOwnedOutfits();
	}
}
