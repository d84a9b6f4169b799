// Stand-in for uScript's uScriptAct_MultiplyInt node: the product of every value linked to A and B, as an int and a float.
public class uScriptAct_MultiplyInt : uScriptLogic
{
	public bool Out { get; private set; }

	public void In(int[] A, int[] B, out int IntResult, out float FloatResult)
	{
		int product = 1;
		if (A != null)
			foreach (int a in A)
				product *= a;
		if (B != null)
			foreach (int b in B)
				product *= b;
		IntResult = product;
		FloatResult = product;
		Out = true;
	}
}
