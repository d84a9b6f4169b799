// Stand-in for uScript's uScriptAct_SubtractInt node: A minus B, as an int and a float.
public class uScriptAct_SubtractInt : uScriptLogic
{
	public bool Out { get; private set; }

	public void In(int A, int B, out int IntResult, out float FloatResult)
	{
		IntResult = A - B;
		FloatResult = IntResult;
		Out = true;
	}
}
