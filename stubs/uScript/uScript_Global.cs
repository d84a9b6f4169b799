// Stand-in for uScript's uScript_Global event component: raises uScriptStart on its first Update and uScriptLateStart on its first LateUpdate, once every Start of that frame has run.
using System;
using UnityEngine;

public class uScript_Global : MonoBehaviour
{
	public delegate void uScriptEventHandler(object sender, EventArgs args);

	// Readonly, so that a copy made by Instantiate starts over with no listeners, as in Unity.
	class State
	{
		public uScriptEventHandler start;
		public uScriptEventHandler lateStart;
		public bool startSent;
		public bool lateStartSent;
	}
	readonly State state = new State();

	public event uScriptEventHandler uScriptStart
	{
		add { state.start += value; }
		remove { state.start -= value; }
	}

	public event uScriptEventHandler uScriptLateStart
	{
		add { state.lateStart += value; }
		remove { state.lateStart -= value; }
	}

	void Update()
	{
		if (state.startSent)
			return;
		state.startSent = true;
		uScriptEventHandler handler = state.start;
		if (handler != null)
			handler(this, EventArgs.Empty);
	}

	void LateUpdate()
	{
		if (!state.startSent || state.lateStartSent)
			return;
		state.lateStartSent = true;
		uScriptEventHandler handler = state.lateStart;
		if (handler != null)
			handler(this, EventArgs.Empty);
	}
}
