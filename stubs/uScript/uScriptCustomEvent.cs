// Stand-in for uScript's uScriptCustomEvent: delivers a named custom event from a sender to the uScript_CustomEvent components of its parents, its children or every active object.
using System.Collections.Generic;
using UnityEngine;

public static class uScriptCustomEvent
{
	public enum SendGroup
	{
		Parents,
		Children,
		All,
	}

	internal static void Send(string eventName, SendGroup group, GameObject sender)
	{
		List<uScript_CustomEvent> receivers = new List<uScript_CustomEvent>();
		switch (group)
		{
			case SendGroup.All:
				receivers.AddRange(Object.FindObjectsOfType<uScript_CustomEvent>());
				break;
			case SendGroup.Parents:
				if (sender != null)
					for (Transform t = sender.transform; t != null; t = t.parent)
						receivers.AddRange(t.gameObject.GetComponents<uScript_CustomEvent>());
				break;
			case SendGroup.Children:
				if (sender != null)
					receivers.AddRange(sender.GetComponentsInChildren<uScript_CustomEvent>());
				break;
		}

		foreach (uScript_CustomEvent receiver in receivers)
			if (receiver != null && receiver.isActiveAndEnabled)
				receiver.Receive(eventName, sender);
	}
}
