/*
 * Reports whether UnlockMgr marks the unlockable named at node 1 as unlocked. It subscribes to
 * that one unlockable's OnUnlocked event, so the callback fires when it unlocks.
 */
using UnityEngine;

public class IsUnlockedTaskCondition : TaskCondition
{
    private string unlockable;

    public IsUnlockedTaskCondition(DataArray arr)
    {
        unlockable = arr.GetString(1);
    }

    public override bool IsSatisfied()
    {
        return UnlockMgr.Instance.GetData(unlockable).GetUnlocked();
    }

    public override void AddHandlers(System.Action callback)
    {
        this.callback = callback;

        UnlockMgr.Instance.GetData(unlockable).OnUnlocked += IsUnlockedTaskCondition_OnUnlocked;
    }

    void IsUnlockedTaskCondition_OnUnlocked(object sender, System.EventArgs e)
    {
        // No re-check happens here, since the handler is attached only to the watched unlockable's
        // own event.
        callback();
    }

    public override void RemoveHandlers()
    {
        UnlockMgr.Instance.GetData(unlockable).OnUnlocked -= IsUnlockedTaskCondition_OnUnlocked;
    }
}
