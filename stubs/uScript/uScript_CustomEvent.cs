// Stand-in for uScript's uScript_CustomEvent event component: raises OnCustomEvent for each custom event that uScriptCustomEvent delivers to its GameObject.
using System;
using UnityEngine;

public class uScript_CustomEvent : MonoBehaviour
{
	public delegate void uScriptEventHandler(object sender, CustomEventBoolArgs args);

	public class CustomEventBoolArgs : EventArgs
	{
		public CustomEventBoolArgs(GameObject sender, string eventName)
		{
			Sender = sender;
			EventName = eventName;
		}

		public GameObject Sender { get; private set; }
		public string EventName { get; private set; }
	}

	// Readonly, so that a copy made by Instantiate starts with no listeners, as in Unity.
	class Listeners
	{
		public uScriptEventHandler handler;
	}
	readonly Listeners listeners = new Listeners();

	public event uScriptEventHandler OnCustomEvent
	{
		add { listeners.handler += value; }
		remove { listeners.handler -= value; }
	}

	internal void Receive(string eventName, GameObject sender)
	{
		uScriptEventHandler handler = listeners.handler;
		if (handler != null)
			handler(this, new CustomEventBoolArgs(sender, eventName));
	}
}
