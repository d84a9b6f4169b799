// Stand-in for uScript's uScriptAct_SetBool node: True or False sets Target; Out always follows, SetTrue or SetFalse after the input used.
public class uScriptAct_SetBool : uScriptLogic
{
	public bool Out { get; private set; }
	public bool SetTrue { get; private set; }
	public bool SetFalse { get; private set; }

	public void True(out bool Target)
	{
		Target = true;
		Out = true;
		SetTrue = true;
		SetFalse = false;
	}

	public void False(out bool Target)
	{
		Target = false;
		Out = true;
		SetTrue = false;
		SetFalse = true;
	}
}
