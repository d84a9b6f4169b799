/*
 * Holds during the frame in which EventMgr reports that the event named at node 1 just fired. In
 * handler mode it calls back each time an event with that name is raised.
 */
using UnityEngine;

public class EventTaskCondition : TaskCondition
{
    private string eventName;

    public EventTaskCondition(DataArray arr)
    {
        eventName = arr.GetString(1);
    }

    public override bool IsSatisfied()
    {
        var output = EventMgr.Instance.DidJustFireEvent(eventName);
        return output;
    }

    public override void AddHandlers(System.Action callback)
    {
        this.callback = callback;

        EventMgr.Instance.OnEvent += Instance_OnEvent;
    }

    void Instance_OnEvent(string eventName)
    {
        // Every EventMgr event reaches this handler, and only a name equal to the configured one
        // triggers the callback.
        if (this.eventName == eventName)
            callback();
    }

    public override void RemoveHandlers()
    {
        EventMgr.Instance.OnEvent -= Instance_OnEvent;
    }
}
