// Stand-in for uScript's uScriptAct_ForEachListGameObjectAuto node: In gives the first GameObject of the list (Iteration), then each Driven call, one a frame, gives the next; after the last, Driven reports Done once and then returns false.
using UnityEngine;

public class uScriptAct_ForEachListGameObjectAuto : uScriptLogic
{
	GameObject[] list = new GameObject[0];
	int index;
	bool running;

	public bool Immediate { get; private set; }
	public bool Iteration { get; private set; }
	public bool Done { get; private set; }

	public void In(GameObject[] GameObjectList, out GameObject go, out int currentIndex)
	{
		list = GameObjectList ?? new GameObject[0];
		index = 0;
		running = list.Length > 0;
		Immediate = true;
		Iteration = running;
		Done = !running;
		go = running ? list[0] : null;
		currentIndex = 0;
	}

	public bool Driven(out GameObject go, out int currentIndex)
	{
		Immediate = false;
		Iteration = false;
		Done = false;
		go = null;
		currentIndex = index;
		if (!running)
			return false;

		index++;
		if (index < list.Length)
		{
			Iteration = true;
			go = list[index];
			currentIndex = index;
		}
		else
		{
			running = false;
			Done = true;
		}
		return true;
	}
}
