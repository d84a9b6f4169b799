/*
 * Holds when a current beatnik exists and PetcareMgr reports cleanliness at or below the value
 * read from node 1. AddHandlers only stores the callback and logs an error, so this condition can
 * only be polled.
 */
using UnityEngine;

public class CleanlinessLessTaskCondition : TaskCondition
{
    private float val;

    public CleanlinessLessTaskCondition(DataArray arr)
    {
        val = arr.GetFloat(1);
    }

    public override bool IsSatisfied()
    {
        if (BeatnikMgr.Instance.currentBeatnik == null)
            return false;
        return PetcareMgr.Instance.GetCleanliness() <= val;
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
