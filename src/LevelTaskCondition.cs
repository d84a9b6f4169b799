/*
 * Holds when the current beatnik's level is at or above the level at node 1. Each level-up
 * re-checks and calls back once that level is reached.
 */
using UnityEngine;

public class LevelTaskCondition : TaskCondition
{
    private int level; 

    public LevelTaskCondition(DataArray arr)
    {
        level = arr.GetInt(1);
    }

    public override bool IsSatisfied()
    {
        return XPMgr.Instance.GetCurrentBeatnikLevel() >= level;
    }

    public override void AddHandlers(System.Action callback)
    {
        this.callback = callback;

        XPMgr.Instance.OnLevelUp += Instance_OnLevelUp;
    }

    void Instance_OnLevelUp(object sender, System.EventArgs args)
    {
        // With a target of 5, leveling to 4 stays silent, and 5 or above calls back.
        if (IsSatisfied())
            callback();
    }

    public override void RemoveHandlers()
    {
        XPMgr.Instance.OnLevelUp -= Instance_OnLevelUp;
    }
}
