// Stand-in for uScript's uScriptAct_SetInt node: copies Value to Target.
public class uScriptAct_SetInt : uScriptLogic
{
	public bool Out { get; private set; }

	public void In(int Value, out int Target)
	{
		Target = Value;
		Out = true;
	}
}
