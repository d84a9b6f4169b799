// Stand-in for uScript's uScriptAct_GetGameObjectByName node: finds an active GameObject by name (GameObject.Find).
using UnityEngine;

public class uScriptAct_GetGameObjectByName : uScriptLogic
{
	public bool Out { get; private set; }
	public bool GameObjectFound { get; private set; }
	public bool GameObjectNotFound { get; private set; }

	public void In(string Name, out GameObject gameObject)
	{
		gameObject = string.IsNullOrEmpty(Name) ? null : GameObject.Find(Name);
		GameObjectFound = gameObject != null;
		GameObjectNotFound = !GameObjectFound;
		Out = true;
	}
}
