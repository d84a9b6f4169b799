/*
 * Resolves accessory textures, icons, categories, display strings and unlock state from the
 * "accessories" data file, and queues a spoken remark when a newly worn accessory has a line the
 * beatnik has not yet said. The file is a list of category arrays: node 0 of each is the category
 * tag, and each later node is an accessory array whose node 0 is the accessory name. Lookups
 * either go by tag then name, or scan every category for the name. Enum overloads turn a
 * BeatnikAccessories value into its tag through BeatnikDataMgr and forward to the string versions.
 */
using UnityEngine;

public class Accessory {
    public static Texture2D GetAccessory(BeatnikAccessories type, string name) {
        string tag = BeatnikDataMgr.Instance.accessoryTags[type];
        return GetAccessory(tag, name);
    }

    public static Texture2D GetAccessory(string tag, string name) {
        // Loads by name from the "accessories" asset group, so when called from GetAccessoryIcon
        // the name must already be the icon's asset name.
        Texture2D icon = OTAAssetMgr.Instance.GetAsset<Texture2D>("accessories", name);

        return icon;
    }

    public static Texture2D GetAccessoryIcon(BeatnikAccessories type, string name) {
        string tag = BeatnikDataMgr.Instance.accessoryTags[type];
        return GetAccessoryIcon(tag, name);
    }


    public static Texture2D GetAccessoryIcon(string tag, string name) {
        DataArray accessoryArr = DataMgr.Instance.GetFileArray("accessories");
        DataArray categoryArr = accessoryArr.GetArrayWithTag(tag);
        // A missing category or a missing accessory yields null rather than falling back to the
        // plain name.
        if (categoryArr == null) {
            return null;
        }

        DataArray accessoryInfoArr = categoryArr.GetArrayWithTag(name);
        if (accessoryInfoArr == null) {
            return null;
        }

        // check for 'icon' override
        if (accessoryInfoArr.GetTaggedString("icon", string.Empty) != string.Empty) {
            // A non-empty "icon" tag takes precedence over the shoe rule below, because the
            // else-if only runs when that tag is absent.
            name = accessoryInfoArr.GetTaggedString("icon");
        }
           
        // otherwise, shoe items use the icon of their "small" size
        else if (tag == BeatnikDataMgr.Instance.accessoryTags[BeatnikAccessories.kShoes]) {
            // default to "small" if no 'icon' override tag
            name = accessoryInfoArr.GetArrayWithTag("sizes").GetArrayWithTag("small").GetTaggedString("right");
        }

        // By this point name may have been replaced by the override or by the small right-shoe
        // entry, so the fetched texture can differ from the accessory's own name.
        return GetAccessory(tag, name);
    }

    // looks up icon for an accessory given just its name
    public static Texture2D GetAccessoryIcon(string name) {
        DataArray accessoryArr = DataMgr.Instance.GetFileArray("accessories");

        for (int i = 0; i < accessoryArr.GetNumNodes(); i++) {
            DataArray categoryArr = accessoryArr.GetArray(i);

            // Starts at 1 because node 0 of each category array is its tag string, not an
            // accessory.
            for (int j = 1; j < categoryArr.GetNumNodes(); j++) {
                DataArray accessory = categoryArr.GetArray(j);

                if (accessory.GetString(0) == name) {
                    string tag = categoryArr.GetString(0);
                    // Returns at the first match, so if two categories hold the same name, the
                    // earlier category decides the icon.
                    return GetAccessoryIcon(tag, name);  

                }
            }
        }

        // Only reached when no category holds the name; the caller gets null.
        BeatniksDebugMgr.LogError("Trying to get icon path for unknown accessory " + name);
        return null;
    }

    /// <summary>
    /// Uses the same scan as the name-only icon lookup. An unknown name logs an error and yields an
    /// empty string, which IsUnlocked then passes on to the inventory check.
    /// </summary>
    public static string GetAccessoryType(string name) {
        DataArray accessoryArr = DataMgr.Instance.GetFileArray("accessories");

        for (int i = 0; i < accessoryArr.GetNumNodes(); i++) {
            DataArray categoryArr = accessoryArr.GetArray(i);

            for (int j = 1; j < categoryArr.GetNumNodes(); j++) {
                DataArray accessory = categoryArr.GetArray(j);

                if (accessory.GetString(0) == name) {
                    return categoryArr.GetString(0);
                }
            }
        }

        BeatniksDebugMgr.LogError("Trying to get type for unknown accessory " + name);
        return string.Empty;
    }

    /// <summary>
    /// Returns true only when a line was queued, and RemarkOnNewClothing uses that to stop after
    /// the first remark. Empty or null names, unknown accessories, items without a "line" tag, and
    /// tokens already spoken all return false.
    /// </summary>
    public static bool SayAccessoryLineIfNew(BeatnikAccessories type, string name) {
        if (name == string.Empty) {
            return false;
        }

        if (name == null) {
            return false;
        }

        DataArray accessoryArr = DataMgr.Instance.GetFileArray("accessories");

        DataArray accessoryTypeArr = accessoryArr.GetArrayWithTag(BeatnikDataMgr.Instance.accessoryTags[type]).GetArrayWithTag(name);
        if (accessoryTypeArr == null) {
            return false;
        }

        string token = accessoryTypeArr.GetTaggedString("line", string.Empty);
        if (token == string.Empty) {
            return false;
        }

        // A token already recorded as spoken in the current beatnik's private data is not queued
        // again.
        if (BeatnikMgr.Instance.currentBeatnik.GetPrivateData().HasSpokenToken(token)) {
            return false;
        }

        // Queued with the kAccessory type, which is the type RemarkOnNewClothing checks for when
        // it cancels a pending remark.
        BeatnikMgr.Instance.currentBeatnik.conversation.WantToSpeak(token, 0, BeatnikConversation.ConversationType.kAccessory, false, false);

        return true;
    }

    // triggers remarks on new clothing
    public static void RemarkOnNewClothing() {

        // Nothing happens without a current beatnik, since every later step reads from it.
        if (!BeatnikMgr.Instance.currentBeatnik) {
            return;
        }

        // Only an accessory-type conversation is cancelled. A pending remark about earlier
        // clothing is dropped before a new one is chosen, while other conversation types continue.
        if (BeatnikMgr.Instance.currentBeatnik.conversation.GetConversationType() == BeatnikConversation.ConversationType.kAccessory) {
            BeatnikMgr.Instance.currentBeatnik.conversation.Cancel();
        }

        // Walks the slots in enum order up to kNumRegular and stops at the first one that queues a
        // line, so each call makes at most one accessory remark. For example, if slot 0 has no
        // line and slot 1 does, slot 1 speaks and later slots are never checked.
        for (int i = 0; i < (int)BeatnikAccessories.kNumRegular; i++) {
            BeatnikAccessories type = (BeatnikAccessories)i;

            string accessory = BeatnikMgr.Instance.currentBeatnik.GetBuilder().GetAccessory(type);
            if (SayAccessoryLineIfNew(type, accessory)) {
                return;
            }
        }

        // The full-outfit line is only tried when no single accessory produced a remark.
        string fullOutfit = Outfit.GetCurrentBeatnikFullOutfit();
        if (!string.IsNullOrEmpty(fullOutfit)) {
            Outfit.SayOutfitLineIfNew(fullOutfit);
        }
    }

    public static string GetNameString(string name) {
        if (name == string.Empty) {
            return string.Empty;
        }
     
        // Display text comes from the text table under the name plus "_name". An empty name
        // returns empty instead of looking up "_name" on its own.
        return TextDataMgr.Instance.GetString(name + "_name");
    }

    public static string GetDescriptionString(string name) {
        if (name == string.Empty) {
            return string.Empty;
        }
        
        return TextDataMgr.Instance.GetString(name + "_desc");
    }

    /// <summary>
    /// Checks run in this order: the all-unlocked cheat, the presence of XP data, ownership, a
    /// genre-listen requirement, then a level requirement. An item listed in neither table is
    /// unlocked. For example, an item needing 10 listens of a genre stays locked at 7 listens even
    /// when the level is high enough.
    /// </summary>
    public static bool IsUnlocked(string name) {
        if (CheatMgr.allUnlocked) {
            return true;
        }

        if (!XPMgr.Instance) {
            return false;
        }

        if (XPMgr.Instance.accessoryUnlockLevels == null) {
            return false;
        }

		// Owned accessories count as unlocked regardless of any genre or level requirement.
		if (InventoryMgr.Instance.HasAccessory(Accessory.GetAccessoryType(name), name)) {
			return true;
		}

        GenreCount gc;
        if (GenreListenCounter.Instance.accessoryUnlockLevels.TryGetValue(name, out gc)) {
            string genre = gc.genre;
            int count = gc.count;
            if (GenreListenCounter.Instance.GetGenreListens(genre) < count) {
                return false;
            }
        }

        int level;
        if (XPMgr.Instance.accessoryUnlockLevels.TryGetValue(name, out level)) {
            if (XPMgr.Instance.GetCurrentBeatnikReceivedRewardsLevel() < level) {
                return false;
            }
        }

        return true;
    }
	
	public static bool IsInMine(string name) {
		return MiningMgr.Instance.IsAccessoryInMine(name);
	}
}
