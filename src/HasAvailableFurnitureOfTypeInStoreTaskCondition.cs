/*
 * Holds when the furniture data for the type at node 1 lists a piece that is unlocked but not yet
 * owned. It requires a current beatnik, caches its answer per instance per frame and only supports
 * polling.
 */
using UnityEngine;

public class HasAvailableFurnitureOfTypeInStoreTaskCondition : TaskCondition
{
    private string type;

    public HasAvailableFurnitureOfTypeInStoreTaskCondition(DataArray arr)
    {
        type = arr.GetString(1);
    }

    /// <summary>
    /// -1 never equals Time.frameCount, so the first call always computes.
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
        DataArray dataArr = DataMgr.Instance.GetFileArray("furniture");

        DataArray arrForType = dataArr.GetArrayWithTag(type);
        // Index 0 is the type tag; each later node names one furniture piece at its own node 0.
        for (int i = 1; i < arrForType.GetNumNodes(); i++)
        {
            DataArray arr = arrForType.GetArray(i);
            string furniture = arr.GetString(0);
            if (Furniture.IsUnlocked(furniture) && !InventoryMgr.Instance.HasFurniture(type, furniture))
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
