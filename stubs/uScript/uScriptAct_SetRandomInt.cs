// Stand-in for uScript's uScriptAct_SetRandomInt node: a random int from Min to Max, both included.
public class uScriptAct_SetRandomInt : uScriptLogic
{
	public bool Out { get; private set; }

	public void In(int Min, int Max, out int TargetInt)
	{
		if (Min > Max)
		{
			int swap = Min;
			Min = Max;
			Max = swap;
		}
		TargetInt = UnityEngine.Random.Range(Min, Max + 1);
		Out = true;
	}
}
