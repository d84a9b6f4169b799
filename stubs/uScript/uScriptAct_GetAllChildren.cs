// Stand-in for uScript's uScriptAct_GetAllChildren node: the children of a GameObject in hierarchy order, its direct ones or (recursive) every descendant.
using System.Collections.Generic;
using UnityEngine;

public class uScriptAct_GetAllChildren : uScriptLogic
{
	public bool Out { get; private set; }

	public void In(GameObject Target, bool recursive, out GameObject FirstChild, out GameObject[] Children, out int ChildrenCount)
	{
		List<GameObject> found = new List<GameObject>();
		if (Target != null)
			Collect(Target.transform, recursive, found);
		Children = found.ToArray();
		ChildrenCount = Children.Length;
		FirstChild = ChildrenCount > 0 ? Children[0] : null;
		Out = true;
	}

	internal static void Collect(Transform t, bool recursive, List<GameObject> found)
	{
		for (int i = 0; i < t.childCount; i++)
		{
			Transform child = t.GetChild(i);
			found.Add(child.gameObject);
			if (recursive)
				Collect(child, true, found);
		}
	}
}
