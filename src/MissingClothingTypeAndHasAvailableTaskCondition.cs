/*
 * Holds when at least one of the first five accessory slots on the current beatnik is empty and
 * every empty slot can be filled. A slot can be filled either from an owned accessory of its tag
 * or from an unlocked accessory in the data that is not part of an outfit. Any empty slot with
 * nothing available makes the condition false. The per-frame cache is static and shared by all
 * instances, and there is no callback support.
 */
using UnityEngine;

public class MissingClothingTypeAndHasAvailableTaskCondition : TaskCondition
{
    public MissingClothingTypeAndHasAvailableTaskCondition(DataArray arr)
    {
    }

    static int lastCheckedFrame = -1;
    static bool wasSatisfied;
    public override bool IsSatisfied()
    {
        if (lastCheckedFrame == Time.frameCount)
            return wasSatisfied;
        lastCheckedFrame = Time.frameCount;

        if (!BeatnikMgr.Instance.currentBeatnik)
        {
            wasSatisfied = false;
            return false;
        }

        bool hasMissingClothing = false;
        // Casts 0 through 4 to BeatnikAccessories and maps each one to its data tag.
        for (int i = 0; i < 5; i++)
        {
            BeatnikAccessories type = (BeatnikAccessories)i;

            string tag = BeatnikDataMgr.Instance.accessoryTags[type];

            string currAccesEquipped = BeatnikMgr.Instance.currentBeatnik.GetBuilder().GetAccessory(type);
            if (currAccesEquipped != string.Empty)
                continue;

            hasMissingClothing = true;
            // Owning one accessory of the tag is enough for this slot, so the data scan runs only
            // when none is owned.
            if (InventoryMgr.Instance.GetOwnedAccessories(tag).Count >= 1)
                continue;

            DataArray dataArr = DataMgr.Instance.GetFileArray("accessories");

            DataArray arrForType = dataArr.GetArrayWithTag(tag);
            bool hasAvailable = false;
            for (int j = 1; j < arrForType.GetNumNodes(); j++)
            {
                DataArray arr = arrForType.GetArray(j);
                string accessory = arr.GetString(0);
                if (Outfit.IsInOutfit(accessory))
                    continue;
                if (Accessory.IsUnlocked(accessory)
                    && accessory != currAccesEquipped)
                {
                    hasAvailable = true;
                    break;
                }
            }
            if (!hasAvailable)
            {
                wasSatisfied = false;
                return false;
            }

        }

        // When all five slots are filled, the condition stays false.
        if (!hasMissingClothing)
        {
            wasSatisfied = false;
            return false; //if there are no missing clothes, no tasks satisfied
        }
        wasSatisfied = true;
        return true;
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
