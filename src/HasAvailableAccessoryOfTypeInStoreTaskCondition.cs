/*
 * Holds when the accessories data for the type at node 1 lists an unlocked accessory that is
 * neither part of an outfit nor already owned. Each instance caches its answer for the current
 * frame, and the condition can only be polled.
 */
using UnityEngine;

public class HasAvailableAccessoryOfTypeInStoreTaskCondition : TaskCondition
{
    private string type;
    public HasAvailableAccessoryOfTypeInStoreTaskCondition(DataArray arr)
    {
        type = arr.GetString(1);
    }

    /// <summary>
    /// Starts at -1 so the first call always computes, since Time.frameCount is never negative.
    /// </summary>
    int lastCheckedFrame = -1;
    bool wasSatisfied;
    public override bool IsSatisfied()
    {
        if (lastCheckedFrame == Time.frameCount)
            return wasSatisfied;
        lastCheckedFrame = Time.frameCount;

        if (BeatnikMgr.Instance.currentBeatnik == null)
            return false;
        DataArray dataArr = DataMgr.Instance.GetFileArray("accessories");

        DataArray arrForType = dataArr.GetArrayWithTag(type);
        // Starts at 1 to skip node 0, the type tag; each later node names one accessory at its own
        // node 0.
        for (int i = 1; i < arrForType.GetNumNodes(); i++)
        {
            DataArray arr = arrForType.GetArray(i);
            string accessory = arr.GetString(0);
            if (Outfit.IsInOutfit(accessory))
                continue;
            if (Accessory.IsUnlocked(accessory) && !InventoryMgr.Instance.HasAccessory(type, accessory))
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
