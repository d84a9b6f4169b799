/*
 * Holds when any unlocked accessory, of any type, is neither owned nor part of an outfit. It scans
 * every type array in the accessories data and stops at the first match. Its static per-frame
 * cache is shared across instances, and it can only be polled.
 */
using UnityEngine;

public class HasUnpurchasedUnlockedClothingTaskCondition : TaskCondition
{
    public HasUnpurchasedUnlockedClothingTaskCondition(DataArray arr)
    {
    }

    static int lastCheckedFrame = -1;
    static bool wasSatisfied;
    public override bool IsSatisfied()
    {
        if (lastCheckedFrame == Time.frameCount)
            return wasSatisfied;
        lastCheckedFrame = Time.frameCount;

        DataArray dataArr = DataMgr.Instance.GetFileArray("accessories");
        for (int i = 0; i < dataArr.GetNumNodes(); i++)
        {
            DataArray arr = dataArr.GetArray(i);
            // Node 0 of each type array is its type tag, and the entries follow from node 1.
            string type = arr.GetString(0);
            for (int j = 1; j < arr.GetNumNodes(); j++)
            {
                DataArray arr1 = arr.GetArray(j);
                string accessory = arr1.GetString(0);
                // Owned pieces and outfit pieces are skipped before the unlock test.
                if (InventoryMgr.Instance.GetOwnedAccessories(type).Contains(accessory))
                    continue;
                if (Outfit.IsInOutfit(accessory))
                    continue;
                if (Accessory.IsUnlocked(accessory))
                {
                    wasSatisfied = true;
                    return true;
                }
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
