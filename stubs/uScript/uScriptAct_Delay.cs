// Stand-in for uScript's uScriptAct_Delay node: In fires Immediate and starts a wait of Duration seconds of game time (or of one frame when SingleFrame); DrivenDelay, called each frame, fires AfterDelay once the wait is over and then returns false; Stop ends the wait and fires Stopped.
using UnityEngine;

public class uScriptAct_Delay : uScriptLogic
{
	bool running;
	bool singleFrame;
	float endTime;
	int startFrame;

	public bool Immediate { get; private set; }
	public bool AfterDelay { get; private set; }
	public bool Stopped { get; private set; }

	public void In(float Duration, bool SingleFrame)
	{
		Immediate = true;
		AfterDelay = false;
		Stopped = false;
		singleFrame = SingleFrame;
		startFrame = Time.frameCount;
		endTime = Time.time + Duration;
		running = true;
		if (!SingleFrame && Duration <= 0f)
		{
			running = false;
			AfterDelay = true;
		}
	}

	public void Stop(float Duration, bool SingleFrame)
	{
		Immediate = false;
		AfterDelay = false;
		Stopped = true;
		running = false;
	}

	public bool DrivenDelay()
	{
		Immediate = false;
		AfterDelay = false;
		Stopped = false;
		if (!running)
			return false;

		if (singleFrame ? Time.frameCount > startFrame : Time.time >= endTime)
		{
			running = false;
			AfterDelay = true;
		}
		return true;
	}
}
