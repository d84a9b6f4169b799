// Stand-in for uScript's uScriptCon_TimedGate node: a signal passes (the Out event) when the gate is open, which closes it for Duration seconds of game time; Update counts the time down.
using System;
using UnityEngine;

public class uScriptCon_TimedGate : uScriptLogic
{
	public delegate void uScriptEventHandler(object sender, EventArgs args);

	public event uScriptEventHandler Out;

	bool initialized;
	float closedFor;

	public void In(float Duration, bool StartOpen)
	{
		if (!initialized)
		{
			initialized = true;
			closedFor = StartOpen ? 0f : Duration;
		}

		if (closedFor > 0f)
			return;

		closedFor = Duration;
		uScriptEventHandler handler = Out;
		if (handler != null)
			handler(this, EventArgs.Empty);
	}

	public void Update()
	{
		if (closedFor > 0f)
			closedFor -= Time.deltaTime;
	}
}
