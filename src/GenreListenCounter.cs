using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Turns credited songs into per-genre listen counts in save data. When a genre's new count matches
/// one of its unlock thresholds, it grants a popup for each item at that threshold.
/// </summary>
public class GenreListenCounter : MonoBehaviour 
{
    public Dictionary<string, GenreCount> accessoryUnlockLevels;
    public Dictionary<string, GenreCount> furnitureUnlockLevels;
    public Dictionary<string, GenreCount> ingredientUnlockLevels;
    public Dictionary<string, GenreCount> foodUnlockLevels;
    public Dictionary<string, GenreCount> recipeUnlockLevels;
    public Dictionary<string, GenreCount> outfitUnlockLevels;

    public static GenreListenCounter Instance 
	{
		get;
		private set;
	}
	
	void Awake() 
	{
		// The most recent Awake wins if more than one instance exists.
		Instance = this;
	}
	
	void OnDestroy()
	{
		// Clears the static only when it still points here, so a newer instance is kept.
		if(Instance == this)
		{
			Instance = null;
		}

		if (SaveData.Instance != null)
		{
			SaveData.Instance.OnDataLoaded -= Instance_OnDataLoaded;
		}

		if (DataMgr.Instance != null)
		{
			DataMgr.Instance.OnDataUpdated -= Instance_OnDataUpdated;
		}

		if (SongCreditor.Instance != null)
		{
			SongCreditor.Instance.OnCreditSong -= Instance_OnCreditSong;
		}
	}
    
	// Use this for initialization
	void Start () 
    {
        SaveData.Instance.OnDataLoaded += Instance_OnDataLoaded;

        DataMgr.Instance.OnDataUpdated += Instance_OnDataUpdated;

        SongCreditor.Instance.OnCreditSong += Instance_OnCreditSong;

        // Its possible that the data has already load. Call the method anyway so we
        // can get the unlocks.
        if (DataMgr.Instance.hasFinalized)
        {
            // Covers the case where the data finalized before this subscription was made. The null
            // args are not read by the handler.
            Instance_OnDataUpdated(this, null);
        }
	}

    void Instance_OnDataLoaded(object sender, System.EventArgs args)
    {
        // Increment this value if we need to reset all saved genre
        // listen data!!!

        const int version = 0;

        // On a mismatch the counts are cleared before the version is stored. A saved version of 0
        // keeps the counts.
        if (version != SaveData.Instance.GetPrivateData().GetLocalData().GetGenreListenVersion())
        {
            SaveData.Instance.GetPrivateData().GetLocalData().ClearGenreListensSinceStoreUpdate();
            SaveData.Instance.GetPrivateData().GetLocalData().SetGenreListenVersion(version);
        }
    }

    private void Instance_OnDataUpdated(object sender, System.EventArgs args)
    {
        // Rebuilt from scratch on every data update, so repeated updates replace entries instead
        // of adding to them. These stay null until the first update.
        accessoryUnlockLevels = new Dictionary<string, GenreCount>();
        furnitureUnlockLevels = new Dictionary<string, GenreCount>();
        ingredientUnlockLevels = new Dictionary<string, GenreCount>();
        foodUnlockLevels = new Dictionary<string, GenreCount>();
        recipeUnlockLevels = new Dictionary<string, GenreCount>();
        outfitUnlockLevels = new Dictionary<string, GenreCount>();
        
        DataArray fileArray = DataMgr.Instance.GetFileArray("genres");

        // Load up the data into memory for easy access

        for (int i = 0; i < fileArray.GetNumNodes(); i++)
        {
            DataArray genreArray = fileArray.GetArray(i);
            string genreTag = genreArray.GetString(0);
            DataArray unlocksArray = genreArray.GetArrayWithTag("unlocks");

            if (unlocksArray == null)
            {
                continue;
            }

            // Ignore the first node, its meta
            for (int j = 1; j < unlocksArray.GetNumNodes(); j++)
            {
                DataArray unlockItemArray = unlocksArray.GetArray(j);
                // Node 0 of each unlock entry is its listen-count threshold, and the remaining
                // nodes are the unlocks.
                int count = unlockItemArray.GetInt(0);

                // Ignore the first node, its meta
                for (int k = 1; k < unlockItemArray.GetNumNodes(); k++)
                {
                    DataArray unlockTypeArray = unlockItemArray.GetArray(k);
                    string unlockType = unlockTypeArray.GetString(0);

                    // Unrecognised unlock types are left out of every table.
                    if (unlockType == "unlock_furniture" )
                    {
                        // Add throws on a repeated key. Each item id may appear only once per
                        // category across all genres and thresholds.
                        furnitureUnlockLevels.Add(unlockTypeArray.GetString(1), new GenreCount(genreTag, count));
                    }
                    else if (unlockType == "unlock_accessory" )
                    {
                        accessoryUnlockLevels.Add(unlockTypeArray.GetString(1), new GenreCount(genreTag, count));
                    }
                    else if (unlockType == "unlock_ingredient" )
                    {
                        ingredientUnlockLevels.Add(unlockTypeArray.GetString(1), new GenreCount(genreTag, count));
                    }
                    else if (unlockType == "unlock_food" )
                    {
                        foodUnlockLevels.Add(unlockTypeArray.GetString(1), new GenreCount(genreTag, count));
                    }
                    else if (unlockType == "unlock_recipe" )
                    {
                        recipeUnlockLevels.Add(unlockTypeArray.GetString(1), new GenreCount(genreTag, count));
                    }
                    else if (unlockType == "unlock_outfit" )
                    {
                        outfitUnlockLevels.Add(unlockTypeArray.GetString(1), new GenreCount(genreTag, count));
                    }
                }
            }
        }
    }

    void Instance_OnCreditSong(object sender, SongCreditor.SongCreditEventArgs e)
    {
        string genre = e.song.GetGenreBucket();
        AddGenreListen(genre);
    }

    public void AddGenreListen(string genre)
    {
        // Must run before the marker and the threshold lookup below, because both read the
        // incremented count.
        SaveData.Instance.GetPrivateData().GetLocalData().AddGenreListen(genre);
        Debug.Log("Crediting genre: " + genre);

        // Also add a SaveData marker to track the last genre listen with its
        // genre bucket. This allows testing to make sure reason codes are correct.

        SaveData.Instance.GetPrivateData().GetLocalData().SetValue(genre + "_genre_listens", SaveData.Instance.GetPrivateData().GetLocalData().GetGenreListens(genre));

        DataArray fileArray = DataMgr.Instance.GetFileArray("genres");
        DataArray genreArray = fileArray.GetArrayWithTag(genre);
        
        // A genre missing from the genres file still has its listen counted, but it unlocks
        // nothing.
        if(genreArray == null)
        {
            return;
        }
        
        DataArray unlocksArray = genreArray.GetArrayWithTag("unlocks");

        if (unlocksArray == null)
        {
            return;
        }

        // Looks up the unlock entry by the count just saved, so only an exact match fires. With
        // thresholds 5 and 10, the 5th and 10th listens unlock items and the 6th does nothing.
        DataArray unlockItemArray = unlocksArray.GetArrayWithTag(SaveData.Instance.GetPrivateData().GetLocalData().GetGenreListens(genre));
        
        // No unlocks for this number of genre listens in this bucket
        if(unlockItemArray == null)
        {
            return;
        }
        
        // This threshold is shown in the popup as %1.
        int count = unlockItemArray.GetInt(0);
        
        // Ignore the first node, its meta
        for (int k = 1; k < unlockItemArray.GetNumNodes(); k++)
        {
            DataArray unlockTypeArray = unlockItemArray.GetArray(k);
            string unlockType = unlockTypeArray.GetString(0);
            string unlockId = unlockTypeArray.GetString(1);
            
            string nameString = string.Empty;
            Texture2D icon = null;
            
            if(unlockType == "unlock_furniture" )
            {
                // Bail early if we already have it. Gameplay might have given it to us
                // very quickly. Don't want to the notification that we got the same
                // stuff 10x
                
                if(InventoryMgr.Instance.HasFurniture(Furniture.GetFurnitureType(unlockId), unlockId))
                {
                    continue;
                }
                
                icon = Furniture.GetFurnitureIcon(unlockId);
                nameString = Furniture.GetNameString(unlockId);
                
                CityNewBlinger.SetBlinger(CityNewBlinger.BlingerType.kFurniture, true);
            }
            else if(unlockType == "unlock_accessory" )
            {
                // Bail early if we already have it. Gameplay might have given it to us
                // very quickly. Don't want to the notification that we got the same
                // stuff 10x
                
                if(InventoryMgr.Instance.HasAccessory(Accessory.GetAccessoryType(unlockId), unlockId))
                {
                    continue;
                }
                
                icon = Accessory.GetAccessoryIcon(unlockId);
                nameString = Accessory.GetNameString(unlockId);
                
                CityNewBlinger.SetBlinger(CityNewBlinger.BlingerType.kClothing, true);
            }
            else if(unlockType == "unlock_ingredient" )
            {
                // Ingredients and food have no ownership check, so they show a popup every time
                // their threshold is hit.
                icon = CookingIngredient.GetIcon(unlockId);
                // The indexer throws if the id is not a key in the ingredients table. The food and
                // recipe lookups behave the same way.
                nameString = CookingMgr.Instance.ingredients[unlockId].GetNameString();
                
                CityNewBlinger.SetBlinger(CityNewBlinger.BlingerType.kFood, true);
            }
            else if(unlockType == "unlock_food" )
            {
                icon = CookingFood.GetIcon(unlockId);
                nameString = CookingMgr.Instance.food[unlockId].GetNameString();
                
                CityNewBlinger.SetBlinger(CityNewBlinger.BlingerType.kFood, true);
            }
            else if(unlockType == "unlock_recipe" )
            {
                // Bail early if we already have it. Gameplay might have given it to us
                // very quickly. Don't want to the notification that we got the same
                // stuff 10x
                
                if(InventoryMgr.Instance.HasRecipe(unlockId))
                {
                    continue;
                }
                
                icon = CookingFood.GetIcon(unlockId);
                nameString = CookingMgr.Instance.food[unlockId].GetNameString();
                
                CityNewBlinger.SetBlinger(CityNewBlinger.BlingerType.kFood, true);
            }
            else if(unlockType == "unlock_outfit" )
            {
                // Bail early if we already have it. Gameplay might have given it to us
                // very quickly. Don't want to the notification that we got the same
                // stuff 10x
                
                if(InventoryMgr.Instance.HasOutfit(unlockId))
                {
                    continue;
                }

                Outfit outfit = Outfit.GetOutfit(unlockId);
                
                nameString = outfit.GetNameString();
                icon = outfit.GetIcon();
                
                CityNewBlinger.SetBlinger(CityNewBlinger.BlingerType.kClothing, true);
            }

            // One dialog is created per item, so a threshold with three items opens three popups.
            GameObject dialog = HUDMgr.Instance.CreateGenericDialog(SharedResources.Instance.genreRewardPopup);
            GenericDialogUI dialogUI = dialog.GetComponent<GenericDialogUI>();

            dialogUI.SetTexture(icon);

            string bodyString = TextDataMgr.Instance.GetString("genre_unlock_body");

            string genreString = GenreDataMgr.Instance.GetGenreString(genre);

            // %0 is replaced first, so a name containing "%1" or "%2" is substituted as well. For
            // the body "Got %0 at %1 %2 songs", with name Lamp, count 10 and genre Jazz, the
            // result is "Got Lamp at 10 Jazz songs".
            bodyString = bodyString.Replace("%0", nameString);
            bodyString = bodyString.Replace("%1", count.ToString());
            bodyString = bodyString.Replace("%2", genreString);

            dialogUI.SetDescriptionString(bodyString);

            // Fires only for items that were not skipped as already owned.
            EventMgr.Instance.ReportGameEvent("unlocked_genre_item");

            // Increment a counter that we can report to Parse. This lets us query on how many
            // players are getting this unlock instead of aggregating the result in Tableau.

            SaveData.Instance.GetPrivateData().GetLocalData().ModifyValue("genre_unlocks", 1);
        }
    }
    
    /// <summary>
    /// Reads save data directly, so it works before the unlock tables are built.
    /// </summary>
    public int GetGenreListens(string genre)
    {
        return SaveData.Instance.GetPrivateData().GetLocalData().GetGenreListens(genre);
    }
}
