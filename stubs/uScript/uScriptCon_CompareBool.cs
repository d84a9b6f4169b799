// Stand-in for uScript's uScriptCon_CompareBool node: True or False after the value given.
public class uScriptCon_CompareBool : uScriptLogic
{
	public bool True { get; private set; }
	public bool False { get; private set; }

	public void In(bool Bool)
	{
		True = Bool;
		False = !Bool;
	}
}
