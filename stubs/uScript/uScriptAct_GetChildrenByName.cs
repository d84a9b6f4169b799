// Stand-in for uScript's uScriptAct_GetChildrenByName node: the children of a GameObject (direct ones, or every descendant when recursive) whose name matches.
using System.Collections.Generic;
using UnityEngine;

public class uScriptAct_GetChildrenByName : uScriptLogic
{
	public enum SearchType
	{
		Matches,
	}

	public bool Out { get; private set; }

	public void In(GameObject Target, string Name, SearchType SearchMethod, bool recursive, out GameObject FirstChild, out GameObject[] Children, out int ChildrenCount)
	{
		List<GameObject> all = new List<GameObject>();
		if (Target != null)
			uScriptAct_GetAllChildren.Collect(Target.transform, recursive, all);
		Children = all.FindAll(child => child.name == Name).ToArray();
		ChildrenCount = Children.Length;
		FirstChild = ChildrenCount > 0 ? Children[0] : null;
		Out = true;
	}
}
