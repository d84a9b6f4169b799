/*
 * Holds when a current beatnik exists and PetcareMgr reports fullness at or below the value read
 * from node 1. There is no callback support, so it can only be polled.
 */
using UnityEngine;

public class FullnessLessTaskCondition : TaskCondition
{
    private float val;

    public FullnessLessTaskCondition(DataArray arr)
    {
        val = arr.GetFloat(1);
    }

    public override bool IsSatisfied()
    {
        if (BeatnikMgr.Instance.currentBeatnik == null)
            return false;
        return PetcareMgr.Instance.GetFullness() <= val;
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
