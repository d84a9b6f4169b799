/*
 * A placed furniture object in an apartment, plus static helpers that resolve furniture assets,
 * icons, types, text, floor placement and unlock state from the "furniture" data file and asset
 * group. The data file uses the accessory layout: type arrays whose node 0 is the type tag,
 * followed by item arrays whose node 0 is the item name. While moving, the object follows the
 * pointer every frame, keeping the grab offset that StartMoving recorded. Its collider is switched
 * off whenever PetcareMgr reports the active beatnik as critically dirty.
 */
using UnityEngine;

public class Furniture : MonoBehaviour {

    [HideInInspector]
    public Apartment apartment;
    [HideInInspector]
    public string furnitureType;
    [HideInInspector]
    public string furnitureName;

    private bool moving = false;
    private Vector3 mouseOffset = Vector3.zero;

    public FurnitureItem item;

    void Start() {
        // The handler is called once right after subscribing, so the collider matches the current
        // state before any change event arrives.
        PetcareMgr.Instance.OnActiveBeatnikDirtyCriticalChanged += Instance_OnActiveBeatnikDirtyCriticalChanged;
        Instance_OnActiveBeatnikDirtyCriticalChanged(null, null);
    }

    void OnDestroy() {
        if (PetcareMgr.Instance) {
            PetcareMgr.Instance.OnActiveBeatnikDirtyCriticalChanged -= Instance_OnActiveBeatnikDirtyCriticalChanged;
        }
    }

    void Instance_OnActiveBeatnikDirtyCriticalChanged(object sender, System.EventArgs args) {
        collider.enabled = !PetcareMgr.Instance.GetActiveBeatnikDirtyCritical();
    }

    public void StartMoving() {
        moving = true;
        // Records where the pointer sits relative to the object, so the object does not jump to
        // the pointer when dragging starts.
        mouseOffset = Camera.main.ScreenToWorldPoint(Input.mousePosition) - transform.position;
    }

    public void StopMoving() {
        moving = false;
        // A game event is reported each time dragging ends.
        EventMgr.Instance.ReportGameEvent("apartment_moved_furniture");
    }

    public bool IsMoving() {
        return moving;
    }

    public string GetSerializationName() {
        // The key is the type, a slash, then the name; for example, type "chair" and name "stool"
        // give "chair/stool". The static overload builds the same string without an instance.
        return furnitureType + "/" + furnitureName;
    }

    public static string GetSerializationName(string type, string name) {
        return type + "/" + name;
    }

    public static GameObject GetFurniture(string type, string name) {
        GameObject go = OTAAssetMgr.Instance.GetAsset<GameObject>("furniture", name);

        if (go == null) {
            BeatniksDebugMgr.LogWarning("Unable to load furniture " + name);
        }

        return go;
    }

    public static Texture2D GetFurnitureIcon(string type, string name) {
        // Icons share the "furniture" asset group with the models and are found by the "icon_"
        // prefix; for example, "stool" loads "icon_stool".
        Texture2D icon = OTAAssetMgr.Instance.GetAsset<Texture2D>("furniture", "icon_" + name);

        if (icon == null) {
            BeatniksDebugMgr.LogWarning("Unable to load furniture icon " + name);
        }

        return icon;
    }

    // looks up icon for a piece of furniture given just its name
    public static Texture2D GetFurnitureIcon(string name) {
        DataArray furnitureArr = DataMgr.Instance.GetFileArray("furniture");

        for (int i = 0; i < furnitureArr.GetNumNodes(); i++) {
            DataArray typedArr = furnitureArr.GetArray(i);

            // Starts at 1 because node 0 of each type array is the type tag. The first match
            // across all types wins.
            for (int j = 1; j < typedArr.GetNumNodes(); j++) {
                DataArray item = typedArr.GetArray(j);

                if (item.GetString(0) == name) {
                    string type = typedArr.GetString(0);
                    return GetFurnitureIcon(type, name);
                }
            }
        }

        // Unknown names log an error and return null.
        BeatniksDebugMgr.LogError("Trying to get icon path for unknown furniture " + name);
        return null;
    }

    public static string GetFurnitureType(string name) {
        DataArray furnitureArr = DataMgr.Instance.GetFileArray("furniture");

        for (int i = 0; i < furnitureArr.GetNumNodes(); i++) {
            DataArray typedArr = furnitureArr.GetArray(i);

            for (int j = 1; j < typedArr.GetNumNodes(); j++) {
                DataArray item = typedArr.GetArray(j);

                if (item.GetString(0) == name) {
                    return typedArr.GetString(0);
                }
            }
        }

        // An unknown name gives an empty type, which IsUnlocked then passes on to the inventory
        // check.
        BeatniksDebugMgr.LogError("Trying to get type for unknown furniture " + name);
        return string.Empty;
    }

    void Update() {
        if (moving) {
            transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition) - mouseOffset;
        }
    }

    public void SayFurnitureLineIfNew() {
        DataArray furnitureArr = DataMgr.Instance.GetFileArray("furniture");
        // The item is looked up by its own type and name tags. A missing "line" tag or an already
        // spoken token means nothing is queued.
        DataArray itemArr = furnitureArr.GetArrayWithTag(furnitureType).GetArrayWithTag(furnitureName);
        string token = itemArr.GetTaggedString("line", string.Empty);
        if (token == string.Empty) {
            return;
        }

        if (BeatnikMgr.Instance.currentBeatnik.GetPrivateData().HasSpokenToken(token)) {
            return;
        }

        // Queued as kUndefined rather than kAccessory, so RemarkOnNewClothing's cancelling of
        // accessory remarks does not drop it.
        BeatnikMgr.Instance.currentBeatnik.conversation.WantToSpeak(token, 0, BeatnikConversation.ConversationType.kUndefined, false, false);
    }

    public void ForgetFurnitureLine() {
        ForgetFurnitureLine(furnitureType, furnitureName);
    }

    public static void ForgetFurnitureLine(string type, string name) {
        DataArray furnitureArr = DataMgr.Instance.GetFileArray("furniture");
        DataArray itemArr = furnitureArr.GetArrayWithTag(type).GetArrayWithTag(name);
        string token = itemArr.GetTaggedString("line", string.Empty);
        if (token == string.Empty) {
            return;
        }

        // Hands the same "line" token that SayFurnitureLineIfNew would speak to the current
        // beatnik's conversation ForgetLine.
        BeatnikMgr.Instance.currentBeatnik.conversation.ForgetLine(token);
    }

    public static string GetNameString(string name) {
        // Unlike the accessory version, an empty name is not special-cased, so it looks up the
        // bare "_name" key.
        return TextDataMgr.Instance.GetString(name + "_name");
    }

    public static string GetDescriptionString(string name) {
        return TextDataMgr.Instance.GetString(name + "_desc");
    }

    /// <summary>
    /// Follows the same order of checks as accessories, with one more at the end. An item offered
    /// through in-app purchase stays locked unless owned, even after its genre and level
    /// requirements are met.
    /// </summary>
    public static bool IsUnlocked(string name) {
        if (CheatMgr.allUnlocked) {
            return true;
        }

        if (!XPMgr.Instance) {
            return false;
        }

        if (XPMgr.Instance.furnitureUnlockLevels == null) {
            return false;
        }

        if (InventoryMgr.Instance.HasFurniture(Furniture.GetFurnitureType(name), name)) {
            return true;
        }

        GenreCount gc;
        if (GenreListenCounter.Instance.furnitureUnlockLevels.TryGetValue(name, out gc)) {
            string genre = gc.genre;
            int count = gc.count;
            if (GenreListenCounter.Instance.GetGenreListens(genre) < count) {
                return false;
            }
        }

        int level;
        if (XPMgr.Instance.furnitureUnlockLevels.TryGetValue(name, out level)) {
            if (XPMgr.Instance.GetCurrentBeatnikReceivedRewardsLevel() < level) {
                return false;
            }
        }

        if (BeatniksIAPMgr.IsFurnitureInIAP(name)) {            
            return false;
        }

        return true;
    }

    public static bool IsOnFloor(string type, string name) {
        DataArray furnitureArr = DataMgr.Instance.GetFileArray("furniture");
        DataArray itemArr = furnitureArr.GetArrayWithTag(type).GetArrayWithTag(name);
        // Items without an "on_floor" tag count as being on the floor.
        return itemArr.GetTaggedBool("on_floor", true);
    }

	public static bool IsInIAP(string furniture) {
		return BeatniksIAPMgr.IsFurnitureInIAP(furniture);
	}
	
	public static bool IsInMine(string furniture) {
		return MiningMgr.Instance.IsFurnitureInMine(furniture);
	}
}
