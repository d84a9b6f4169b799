// Stand-in for uScript's uScriptAct_AddInt node: the sum of every value linked to A and B, as an int and a float.
public class uScriptAct_AddInt : uScriptLogic
{
	public bool Out { get; private set; }

	public void In(int[] A, int[] B, out int IntResult, out float FloatResult)
	{
		int sum = 0;
		if (A != null)
			foreach (int a in A)
				sum += a;
		if (B != null)
			foreach (int b in B)
				sum += b;
		IntResult = sum;
		FloatResult = sum;
		Out = true;
	}
}
