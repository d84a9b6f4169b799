using UnityEngine;

/// <summary>
/// One item of the wheel (the component of the WoS_target graph). is_targeted marks it as a target
/// of the current round, and shows its marker. Between RoundStart and the round's end a tap on it sends TargetHit when it
/// is a target (once) and RoundLose when it is not.
/// </summary>
public class WoS_target_Component : MonoBehaviour
{
	bool targeted;
	bool roundLive;
	bool hit;

	uScript_CustomEvent customEvent;
	readonly uScriptAct_SendCustomEvent sendCustomEvent = new uScriptAct_SendCustomEvent();

	/// <summary>
	/// Shown while the item is a target.
	/// </summary>
	public GameObject marker;

	public bool is_targeted
	{
		get { return targeted; }
		set
		{
			targeted = value;
			if (marker)
				marker.SetActive(value);
		}
	}

	void OnEnable()
	{
		customEvent = GetComponent<uScript_CustomEvent>();
		if (customEvent == null)
			customEvent = gameObject.AddComponent<uScript_CustomEvent>();
		customEvent.OnCustomEvent += Instance_OnCustomEvent;
	}

	void OnDisable()
	{
		if (customEvent)
			customEvent.OnCustomEvent -= Instance_OnCustomEvent;
	}

	void Instance_OnCustomEvent(object sender, uScript_CustomEvent.CustomEventBoolArgs args)
	{
		switch (args.EventName)
		{
			case "RoundStart":
				roundLive = true;
				hit = false;
				break;
			case "RoundWin":
			case "RoundLose":
			case "playerQuit":
			case "generateNewRound":
				roundLive = false;
				break;
		}
	}

	void OnMouseDown()
	{
		if (!roundLive || hit)
			return;

		if (targeted)
		{
			hit = true;
			is_targeted = false;
			sendCustomEvent.SendCustomEvent("TargetHit", uScriptCustomEvent.SendGroup.All, gameObject);
		}
		else
		{
			roundLive = false;
			sendCustomEvent.SendCustomEvent("RoundLose", uScriptCustomEvent.SendGroup.All, gameObject);
		}
	}
}
