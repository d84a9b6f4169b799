// Stand-in for uScript's uScript_Input event component: raises KeyEvent every frame in which a key is down or held (the stand-in's keys are the mouse buttons, KeyCode.Mouse0 on).
using System;
using UnityEngine;

public class uScript_Input : MonoBehaviour
{
	public delegate void uScriptEventHandler(object sender, EventArgs args);

	// Readonly, so that a copy made by Instantiate starts with no listeners, as in Unity.
	class Listeners
	{
		public uScriptEventHandler handler;
	}
	readonly Listeners listeners = new Listeners();

	public event uScriptEventHandler KeyEvent
	{
		add { listeners.handler += value; }
		remove { listeners.handler -= value; }
	}

	void Update()
	{
		for (int button = 0; button < 3; button++)
		{
			if (Input.GetMouseButton(button) || Input.GetMouseButtonDown(button))
			{
				uScriptEventHandler handler = listeners.handler;
				if (handler != null)
					handler(this, EventArgs.Empty);
				return;
			}
		}
	}
}
