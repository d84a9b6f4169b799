/*
 * Holds when the timed event with the id at node 1 has succeeded, and calls back on that event's
 * OnSucceeded.
 */
using UnityEngine;

public class TimedEventTaskCondition : TaskCondition
{
    private int eventId;

    public TimedEventTaskCondition(DataArray arr)
    {
        eventId = arr.GetInt(1);
    }

    public override bool IsSatisfied()
    {
        // A missing TimedEventMgr gives false before any event lookup.
        if (!TimedEventMgr.Instance)
            return false;
        return TimedEventMgr.Instance.GetTimedEvent(eventId).DidSucceed();
    }

    public override void AddHandlers(System.Action callback)
    {
        this.callback = callback;

        TimedEventMgr.Instance.GetTimedEvent(eventId).OnSucceeded += TimedEventTaskCondition_OnSucceeded;
    }

    void TimedEventTaskCondition_OnSucceeded(object sender, System.EventArgs e)
    {
        // The handler sits on that one event, so no id check is needed.
        callback();
    }

    public override void RemoveHandlers()
    {
        TimedEventMgr.Instance.GetTimedEvent(eventId).OnSucceeded -= TimedEventTaskCondition_OnSucceeded;
    }
}
