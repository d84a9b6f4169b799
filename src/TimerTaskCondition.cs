/*
 * Holds when the named countdown timer in local save data has finished, and calls back when
 * TimeMgr reports that timer complete. It can show a progress meter when a total duration is
 * configured.
 */
using UnityEngine;
using UnityEngine.UI;
using UniExtensions;

public class TimerTaskCondition : TaskCondition
{
    private string timer;
    private float totalTime;

    public TimerTaskCondition(DataArray arr)
    {
        timer = arr.GetString(1);

        if (arr.GetNumNodes() > 2)
        {
            // Node 2, when present, is in hours and is converted to seconds, so 2 becomes 7200.
            // Without it totalTime stays 0 and HasMeter returns false.
            totalTime = arr.GetFloat(2)*3600f;
        }else
        {
            totalTime = 0f;
        }
    }

    public override bool IsSatisfied()
    {
        return SaveData.Instance.GetPrivateData().GetLocalData().HasTimerFinished(timer);
    }

    public override void AddHandlers(System.Action callback)
    {
        this.callback = callback;

        TimeMgr.Instance.OnCountdownTimerComplete += Instance_OnCountdownTimerComplete;
    }

    void Instance_OnCountdownTimerComplete(object sender, string timer)
    {
        if (timer == this.timer)
            callback();
    }

    public override void RemoveHandlers()
    {
        TimeMgr.Instance.OnCountdownTimerComplete -= Instance_OnCountdownTimerComplete;
    }

    public override bool HasMeter()
    {
        return totalTime > 0f;
    }

    public override float GetMeterVal()
    {
        if (IsSatisfied())
        {
            return 1.0f;
        }
        else
        {
            // Progress is one minus the remaining countdown over the total, so 1800 left of 7200
            // gives 0.75.
            return totalTime > 0f ? 1.0f - (float)SaveData.Instance.GetPrivateData().GetLocalData().GetCountdownTimer(timer) / totalTime : 0f;
        }
    }
}
