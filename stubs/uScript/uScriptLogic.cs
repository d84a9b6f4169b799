// Stand-in for uScript's uScriptLogic: the base of the generated graphs and of the logic nodes; a node remembers the GameObject its graph runs on.
using System;
using UnityEngine;

[Serializable]
public class uScriptLogic
{
	protected GameObject parent;

	public virtual void SetParent(GameObject g)
	{
		parent = g;
	}
}
