/*
 * Holds when the current beatnik wears no full outfit and at least one outfit in the outfits data
 * is either owned or unlocked. The per-frame cache fields are static and shared by all instances,
 * which all compute the same answer because the constructor reads no parameters. It can only be
 * polled.
 */
using UnityEngine;

public class HasAvailableAndIsNotWearingOutfitTaskCondition : TaskCondition
{
    public HasAvailableAndIsNotWearingOutfitTaskCondition(DataArray arr)
    {
    }

    /// <summary>
    /// A result computed by any instance in a frame is returned to every other instance in that
    /// same frame.
    /// </summary>
    static int lastCheckedFrame = -1;
    static bool wasSatisfied;
    public override bool IsSatisfied()
    {
        if (lastCheckedFrame == Time.frameCount)
            return wasSatisfied;
        lastCheckedFrame = Time.frameCount;

        string currOutfitEquipped = Outfit.GetCurrentBeatnikFullOutfit();
        if (currOutfitEquipped != string.Empty)
        {
            wasSatisfied = false;
            return false; //if you're already wearing an outfit, then don't satisfy the task
        }

        DataArray dataArr = DataMgr.Instance.GetFileArray("outfits");

        DataArray arrForType = dataArr.GetArrayWithTag("outfits");
        for (int i = 1; i < arrForType.GetNumNodes(); i++)
        {
            DataArray arr = arrForType.GetArray(i);
            string outfit = arr.GetString(0);
            // Ownership and unlock are tested in turn, and either one ends the scan with true.
            if (InventoryMgr.Instance.GetOwnedOutfits().Contains(outfit))
            {
                wasSatisfied = true;
                return true;
            }
            if (Outfit.IsUnlocked(outfit))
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
