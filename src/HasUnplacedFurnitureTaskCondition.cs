/*
 * Holds when any owned furniture piece is missing from the current beatnik's apartment layout. It
 * walks every type listed in the furniture data and every owned piece of that type. The static
 * per-frame cache is shared by all instances, and there is no callback.
 */
using UnityEngine;

public class HasUnplacedFurnitureTaskCondition : TaskCondition
{
    public HasUnplacedFurnitureTaskCondition(DataArray arr)
    {
    }

    static int lastCheckedFrame = -1;
    static bool wasSatisfied;
    public override bool IsSatisfied()
    {
        if (lastCheckedFrame == Time.frameCount)
            return wasSatisfied;
        lastCheckedFrame = Time.frameCount;

        DataArray dataArr = DataMgr.Instance.GetFileArray("furniture");

        // A negative beatnik index leaves the apartment data null, and then any owned piece counts
        // as unplaced.
        ApartmentSerializedData currApartmentData = BeatnikMgr.Instance.currentBeatnikIdx < 0 ? null :
            SaveData.Instance.GetPrivateData().GetApartmentData(BeatnikMgr.Instance.currentBeatnikIdx);

        for (int i = 0; i < dataArr.GetNumNodes(); i++)
        {
            string type = dataArr.GetArray(i).GetString(0);
            foreach (string furniture in InventoryMgr.Instance.GetOwnedFurniture(type))
            {
                // Placed pieces are keyed by the serialization name built from the type and the
                // piece name.
                if (currApartmentData == null ||
                    !currApartmentData.furniture.ContainsKey(
                        Furniture.GetSerializationName(type, furniture)))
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
