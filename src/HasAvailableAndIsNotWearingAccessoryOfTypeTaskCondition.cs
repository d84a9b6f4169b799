/*
 * Holds when the current beatnik has nothing in the slot mapped from the type tag, and either
 * already owns an accessory of that type or the data lists an unlocked accessory of it that is not
 * part of an outfit. Each instance caches its answer per frame, and there is no callback support.
 */
using UnityEngine;

public class HasAvailableAndIsNotWearingAccessoryOfTypeTaskCondition : TaskCondition
{
    private string type;

    public HasAvailableAndIsNotWearingAccessoryOfTypeTaskCondition(DataArray arr)
    {
        type = arr.GetString(1);
    }

    int lastCheckedFrame = -1;
    bool wasSatisfied;
    public override bool IsSatisfied()
    {
        if (lastCheckedFrame == Time.frameCount)
            return wasSatisfied;
        lastCheckedFrame = Time.frameCount;

        if (BeatnikMgr.Instance.currentBeatnik == null)
            return false;
        // tagToAccessory turns the type tag into the accessory slot to read from the beatnik's
        // builder.
        string currFoodEquipped = BeatnikMgr.Instance.currentBeatnik.GetBuilder().GetAccessory(BeatnikDataMgr.Instance.tagToAccessory[type]);
        // An empty string means the slot is free; anything else ends the check as false.
        if (currFoodEquipped != string.Empty)
        {
            wasSatisfied = false;
            return false; //if you're already wearing this type, then don't satisfy the task
        }

        // Owning any accessory of this type is enough, so the data scan is skipped.
        if (InventoryMgr.Instance.GetOwnedAccessories(type).Count > 0)
        {
            wasSatisfied = true;
            return true;
        }

        DataArray dataArr = DataMgr.Instance.GetFileArray("accessories");

        DataArray arrForType = dataArr.GetArrayWithTag(type);
        // Node 0 holds the type tag and is skipped; outfit pieces are passed over.
        for (int i = 1; i < arrForType.GetNumNodes(); i++)
        {
            DataArray arr = arrForType.GetArray(i);
            string accessory = arr.GetString(0);
            if (Outfit.IsInOutfit(accessory))
                continue;
            if (Accessory.IsUnlocked(accessory) && accessory != currFoodEquipped)
            {
                wasSatisfied = true;
                return true;
            }
        }
        wasSatisfied = false;
        return false;
    }

    public override void AddHandlers(System.Action callback)
    {
        this.callback = callback;
        Debug.LogError("Task callbacks not supported on " + GetType());
    }

    public override void RemoveHandlers()
    {
    }
}
