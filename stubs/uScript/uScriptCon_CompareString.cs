// Stand-in for uScript's uScriptCon_CompareString node: Same when the two strings are equal (ordinal), Different otherwise.
public class uScriptCon_CompareString : uScriptLogic
{
	public bool Same { get; private set; }
	public bool Different { get; private set; }

	public void In(string A, string B)
	{
		Same = string.Equals(A, B, System.StringComparison.Ordinal);
		Different = !Same;
	}
}
