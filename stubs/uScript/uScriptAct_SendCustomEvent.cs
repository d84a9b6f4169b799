// Stand-in for uScript's uScriptAct_SendCustomEvent node: sends a named custom event to a SendGroup; without a sender the graph's own GameObject sends it.
using UnityEngine;

public class uScriptAct_SendCustomEvent : uScriptLogic
{
	public bool Out { get; private set; }

	public void SendCustomEvent(string EventName, uScriptCustomEvent.SendGroup sendGroup, GameObject EventSender)
	{
		uScriptCustomEvent.Send(EventName, sendGroup, EventSender != null ? EventSender : parent);
		Out = true;
	}
}
