/*
 * Reads outfit definitions from the "outfits" data file. Each outfit entry has its name at string
 * 0 and a "pieces" list of accessory tag and asset name pairs, plus optional "icon", "price" and
 * "line" entries. Static helpers look outfits up by name, pick a random one, decide whether one is
 * unlocked, and find which outfit the current beatnik is fully wearing. Instances wrap one entry
 * and read its fields. Initialize must run before IsInOutfit or GetOutfitFromClothing, which read
 * the reverse index it builds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Outfit
{

    /// <summary>
    /// Clothing asset name mapped to the name of the outfit that contains it.
    /// </summary>
    private static Dictionary<string, string> clothingInOutfits;
    static public void Initialize ()
    {
        clothingInOutfits = new Dictionary<string, string> ();
        DataArray outfit_list = DataMgr.Instance.GetFileArray ("outfits");
        DataArray outfits = outfit_list.GetArrayWithTag ("outfits");
        // Every loop over these lists starts at node 1, skipping node 0.
        for (int i = 1; i < outfits.GetNumNodes (); i++) {
            DataArray this_outfit = outfits.GetArray (i);
            DataArray this_outfit_pieces = this_outfit.GetArrayWithTag ("pieces");
            for (int k = 1; k < this_outfit_pieces.GetNumNodes(); k++) {
                // Dictionary.Add throws if the same asset appears in two outfits, so each piece
                // may belong to only one outfit.
                clothingInOutfits.Add (this_outfit_pieces.GetArray (k).GetString (1), this_outfit.GetString (0));
            }
        }
    }

    static public bool IsInOutfit ( string name )
    {
        return clothingInOutfits.ContainsKey (name);
    }

    static public string GetOutfitFromClothing ( string name )
    {
        string outfitName;
        if( clothingInOutfits.TryGetValue (name, out outfitName) ){
            return outfitName;
        }
        return null;
    }

    static public Outfit GetOutfit ( string name )
    {
        DataArray outfit_list = DataMgr.Instance.GetFileArray ("outfits");
        DataArray outfits = outfit_list.GetArrayWithTag ("outfits");
        DataArray outfit = outfits.GetArrayWithTag (name);
        return new Outfit (outfit);
    }

    static public Outfit GetRandomOutfit () {
        DataArray outfit_list = DataMgr.Instance.GetFileArray ("outfits");
        DataArray outfits = outfit_list.GetArrayWithTag ("outfits");
        // Integer Range excludes its upper bound, and the +1 skips node 0: with 4 nodes,
        // numOutfits is 3, Range gives 0 to 2, and nodes 1 to 3 can be chosen.
        int numOutfits = outfits.GetNumNodes () - 1;
        DataArray outfit = outfits.GetArray (UnityEngine.Random.Range (0, numOutfits) + 1);
        return new Outfit (outfit);
    }
    private DataArray arr;

    public Outfit (DataArray arr)
    {
        this.arr = arr;
    }

    public Dictionary<BeatnikAccessories, string> GetPieces ()
    {
        Dictionary<BeatnikAccessories, string> dictionary = new Dictionary<BeatnikAccessories, string> ();
        // Wrapping a null entry yields an empty dictionary instead of reading data.
        if (arr == null) {
            return dictionary;
        }
        DataArray pieces = arr.GetArrayWithTag ("pieces");
        for (int i = 1; i < pieces.GetNumNodes (); i++) {
            DataArray piece = pieces.GetArray (i);
            string tag = piece.GetString (0);
            string assetname = piece.GetString (1);
            // An unknown tag throws from the tag lookup, and two pieces for the same accessory
            // throw from Add.
            dictionary.Add (BeatnikDataMgr.Instance.tagToAccessory [tag], assetname);
        }
        return dictionary;
    }

    public DataArray GetDataArray ()
    {
        return arr;
    }

    public string GetNameString ()
    {
        if (arr == null) {
            return string.Empty;
        }
        // Text keys are built from the outfit name plus a suffix: "_name" here and "_desc" for the
        // description.
        return TextDataMgr.Instance.GetString (arr.GetString (0) + "_name");
    }

    public string GetDescriptionString ()
    {
        if (arr == null) {
            return string.Empty;
        }
        return TextDataMgr.Instance.GetString (arr.GetString (0) + "_desc");
    }

    public string GetIconPath ()
    {
        if (arr == null) {
            return string.Empty;
        }
        // Falls back to the outfit's own name when there is no "icon" entry.
        return arr.GetTaggedString ("icon", arr.GetString (0));
    }

    public string GetNameSym ()
    {
        if (arr == null) {
            return string.Empty;
        }
        return arr.GetString (0);
    }

    public DataArray GetPriceArray () {
        if( arr == null ){
            return null;
        }
        return arr.GetArrayWithTag("price");
    }

    public Texture2D GetIcon ()
    {
        return OTAAssetMgr.Instance.GetAsset<Texture2D>("accessories", GetIconPath());
    }

    static public Texture2D GetIcon ( string name )
    {
        Outfit theOutfit = Outfit.GetOutfit (name);
        if (theOutfit != null)
            return theOutfit.GetIcon ();
        return null;
    }

    static public bool IsUnlocked ( string name )
    {
        // Checks run in order: the cheat flag and ownership unlock, then a genre gate and an XP
        // gate can lock, and an IAP listing locks last.
        if (CheatMgr.allUnlocked) {
            return true;
        }
        if (InventoryMgr.Instance.HasOutfit(name)) {
            return true;
        }
        GenreCount gc;
        // A genre gate locks the outfit until that genre's listen count reaches the required
        // count; for example, needing 5 listens with only 3 returns false.
        if (GenreListenCounter.Instance.outfitUnlockLevels.TryGetValue (name, out gc)) {
            string genre = gc.genre;
            int count = gc.count;
            if (GenreListenCounter.Instance.GetGenreListens (genre) < count) {
                return false;
            }
        }
        int level;
        // An XP gate locks the outfit while the current beatnik's received-rewards level is below
        // the required level.
        if (XPMgr.Instance.outfitUnlockLevels.TryGetValue (name, out level) && XPMgr.Instance.GetCurrentBeatnikReceivedRewardsLevel () < level) {
            return false;
        }

        // Outfits sold through IAP stay locked unless owned or cheated, both checked above.
        if (BeatniksIAPMgr.IsOutfitInIAP (name)) {
            return false;
        }
        return true;
    }

    static public string GetCurrentBeatnikFullOutfit ()
    {
        if (BeatnikMgr.Instance.currentBeatnik == null) {
            return null;
        }
        DataArray outfit_list = DataMgr.Instance.GetFileArray ("outfits");
        DataArray outfits = outfit_list.GetArrayWithTag ("outfits");
        // Returns the first outfit in file order whose every piece matches what the current
        // beatnik wears in that accessory slot; an outfit with no pieces matches at once.
        for (int i = 1; i < outfits.GetNumNodes (); i++) {
            DataArray this_outfit = outfits.GetArray (i);
            DataArray pieces = this_outfit.GetArrayWithTag ("pieces");
            bool mismatch = false;
            for (int j = 1; j < pieces.GetNumNodes (); j++) {
                DataArray piece = pieces.GetArray (j);
                string tag = piece.GetString (0);
                string assetname = piece.GetString (1);
                if (BeatnikMgr.Instance.currentBeatnik.GetBuilder ().GetAccessory (BeatnikDataMgr.Instance.tagToAccessory [tag]) != assetname) {
                    mismatch = true;
                    break;
                }
            }
            if (!mismatch) {
                return this_outfit.GetString (0);
            }
        }
        return null;
    }

    static public bool SayOutfitLineIfNew ( string name ) {
        if (name == string.Empty || name == null) {
            return false;
        }
        DataArray outfitNameArr = DataMgr.Instance.GetFileArray ("outfits");
        DataArray outfitArr = outfitNameArr.GetArrayWithTag ("outfits").GetArrayWithTag(name);
        if (outfitArr == null) {
            return false;
        }
        // Returns true only when a line is queued: the outfit must exist and have a "line" entry,
        // and the current beatnik must not have spoken that token yet.
        string line = outfitArr.GetTaggedString ("line", string.Empty);
        if (line == string.Empty) {
            return false;
        }
        if (BeatnikMgr.Instance.currentBeatnik.GetPrivateData ().HasSpokenToken (line)) {
            return false;
        }
        BeatnikMgr.Instance.currentBeatnik.conversation.WantToSpeak (line, 0, BeatnikConversation.ConversationType.kAccessory, false, false);
        return true;
    }

    static public bool IsInIAP ( string outfit ) {
        return BeatniksIAPMgr.IsOutfitInIAP (outfit);
    }

    static public bool IsInMine (string outfit) {
        return MiningMgr.Instance.IsOutfitInMine(outfit);
    }
}
