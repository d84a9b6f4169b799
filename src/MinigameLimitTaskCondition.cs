/*
 * Tracks one minigame's daily play count against the daily_xp_plays limit from the minigames data,
 * and the mode chosen at construction decides which state counts as satisfied. The play count and
 * its day index live in local save data under keys built from the minigame name.
 */
using UnityEngine;

public class MinigameLimitTaskCondition : TaskCondition
{
    /// <summary>
    /// Selects whether the condition holds for no plays today, for plays below the limit, or for
    /// plays at or over the limit.
    /// </summary>
    public enum Mode
    {
        kDetectNotAttempted = 0,
        kDetectAttemptsRemain,
        kDetectNoAttemptsRemain,
    }

    private string minigame;
    private Mode mode;
    
    public MinigameLimitTaskCondition(DataArray arr, Mode mode)
    {
        minigame = arr.GetString(1);
        this.mode = mode;
    }

    public override bool IsSatisfied()
    {
        int lastLimitDayIndex = SaveData.Instance.GetPrivateData().GetLocalData().GetValue(minigame + "_limit_day_idx", 0);
        int currDayIndex = TimeMgr.Instance.GetCurrentDayIndex();

        int maxAttempts = DataMgr.Instance.GetFileArray("minigames").GetArrayWithTag(minigame).GetTaggedInt("daily_xp_plays");

        int numPlays;
        // Plays saved on an earlier day count as zero, so the count resets at the day boundary
        // without any write.
        if (lastLimitDayIndex == currDayIndex)
            numPlays = SaveData.Instance.GetPrivateData().GetLocalData().GetValue(minigame + "_limit_plays", 0);
        else
            numPlays = 0;

        if (mode == Mode.kDetectNotAttempted)
        {
            return numPlays == 0;
        }
        else if (mode == Mode.kDetectAttemptsRemain)
        {
            // With a limit of 3, 0 plays satisfies the first two modes, 2 plays satisfies only
            // attempts remain, and 3 plays satisfies only no attempts remain.
            return numPlays < maxAttempts;
        }
        else if (mode == Mode.kDetectNoAttemptsRemain)
        {
            return numPlays >= maxAttempts;
        }
        else
        {
            Debug.LogError("Invalid mode in MinigameLimitTaskCondition: " + mode);
            return false;
        }
    }

    public override void AddHandlers(System.Action callback)
    {
        this.callback = callback;

        SaveData.Instance.GetPrivateData().GetLocalData().OnProfileIntChanged += ProfileIntTaskCondition_OnProfileIntChanged;
    }

    void ProfileIntTaskCondition_OnProfileIntChanged(string varName)
    {
        // Calls back on any change to this minigame's play count, whatever the mode.
        if (varName == minigame + "_limit_plays")
            callback();
    }

    public override void RemoveHandlers()
    {
        SaveData.Instance.GetPrivateData().GetLocalData().OnProfileIntChanged -= ProfileIntTaskCondition_OnProfileIntChanged;
    }
}
