// Stand-in for uScript's uScriptAct_OnInputEventFilter node: tells whether a key went down, is held or came up; the stand-in's keys are the mouse buttons (KeyCode.Mouse0 on).
using UnityEngine;

public class uScriptAct_OnInputEventFilter : uScriptLogic
{
	bool wasHeld;

	public bool KeyDown { get; private set; }
	public bool KeyHeld { get; private set; }
	public bool KeyUp { get; private set; }

	public void In(KeyCode key)
	{
		int button = (int)key - (int)KeyCode.Mouse0;
		bool isButton = button >= 0 && button < 3;
		bool held = isButton && Input.GetMouseButton(button);
		KeyDown = isButton && Input.GetMouseButtonDown(button);
		KeyHeld = held;
		KeyUp = wasHeld && !held;
		wasHeld = held;
	}
}
