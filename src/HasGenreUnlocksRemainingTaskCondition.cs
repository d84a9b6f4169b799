/*
 * Holds when some accessory or furniture whose genre listen requirement has been met is still not
 * owned. Both unlock tables from GenreListenCounter go through one helper with a different
 * ownership test, accessories first. The per-frame cache is static and shared by all instances,
 * and the condition can only be polled.
 */
using UnityEngine;

public class HasGenreUnlocksRemainingTaskCondition : TaskCondition
{
    public HasGenreUnlocksRemainingTaskCondition(DataArray arr)
    {
    }

    static int lastCheckedFrame = -1;
    static bool wasSatisfied;
    public override bool IsSatisfied()
    {
        if (lastCheckedFrame == Time.frameCount)
            return wasSatisfied;
        lastCheckedFrame = Time.frameCount;

        if (HasUnlocksRemaining(GenreListenCounter.Instance.accessoryUnlockLevels, OwnsAccessory))
        {
            wasSatisfied = true;
            return true;
        }

        if (HasUnlocksRemaining(GenreListenCounter.Instance.furnitureUnlockLevels, OwnsFurniture))
        {
            wasSatisfied = true;
            return true;
        }

        wasSatisfied = false;
        return false;
    }

    private bool OwnsAccessory(string name)
    {
        return InventoryMgr.Instance.HasAccessory(Accessory.GetAccessoryType(name), name);
    }

    private bool OwnsFurniture(string name)
    {
        return InventoryMgr.Instance.HasFurniture(Furniture.GetFurnitureType(name), name);
    }

    private delegate bool OwnedTest(string name);

    /// <summary>
    /// Each entry maps an item name to a genre and a listen count. An item counts as remaining when
    /// the listens have reached the count but Owns says it is not held. With a count of 10, 12
    /// listens and no ownership returns true, while 9 listens skips the entry.
    /// </summary>
    private bool HasUnlocksRemaining(System.Collections.Generic.Dictionary<string, GenreCount> unlocks, OwnedTest Owns)
    {
        foreach (var unlock in unlocks)
        {
            string genre = unlock.Value.genre;
            int count = unlock.Value.count;
            if (GenreListenCounter.Instance.GetGenreListens(genre) < count)
                continue;
            if (Owns(unlock.Key))
                continue;
            return true;
        }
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
