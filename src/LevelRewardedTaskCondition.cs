/*
 * Holds once the current beatnik has received level rewards up to at least the level at node 1.
 * Each OnReceivedLevelRewards event re-checks and calls back only when that threshold is met.
 */
using UnityEngine;

public class LevelRewardedTaskCondition : TaskCondition
{
    private int level; 

    public LevelRewardedTaskCondition(DataArray arr)
    {
        level = arr.GetInt(1);
    }

    public override bool IsSatisfied()
    {
        // This compares the rewarded level, not the level reached.
        return XPMgr.Instance.GetCurrentBeatnikReceivedRewardsLevel() >= level;
    }

    public override void AddHandlers(System.Action callback)
    {
        this.callback = callback;

        XPMgr.Instance.OnReceivedLevelRewards += Instance_OnReceivedLevelRewards;
    }

    void Instance_OnReceivedLevelRewards(object sender, System.EventArgs args)
    {
        if (IsSatisfied())
            callback();
    }

    public override void RemoveHandlers()
    {
        XPMgr.Instance.OnReceivedLevelRewards -= Instance_OnReceivedLevelRewards;
    }
}
