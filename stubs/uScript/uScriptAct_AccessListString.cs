// Stand-in for uScript's uScriptAct_AccessListString node: the first, last, a random or the indexed string of a list; Out fires only when the list has that entry.
public class uScriptAct_AccessListString : uScriptLogic
{
	public bool Out { get; private set; }

	public void First(string[] StringList, int Index, out string Value)
	{
		Value = Pick(StringList, 0);
	}

	public void Last(string[] StringList, int Index, out string Value)
	{
		Value = Pick(StringList, StringList == null ? -1 : StringList.Length - 1);
	}

	public void Random(string[] StringList, int Index, out string Value)
	{
		Value = Pick(StringList, StringList == null || StringList.Length == 0 ? -1 : UnityEngine.Random.Range(0, StringList.Length));
	}

	public void AtIndex(string[] StringList, int Index, out string Value)
	{
		Value = Pick(StringList, Index);
	}

	string Pick(string[] list, int index)
	{
		Out = list != null && index >= 0 && index < list.Length;
		return Out ? list[index] : string.Empty;
	}
}
