using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The wheel's target selection (the component of the WoS_targetselection graph). On
/// generateNewRound it shuffles the wheel's items over their slots, marks targets_per_round of them
/// as targets and, on the next frame, sends newRoundReady. shuffled_list holds the items in their
/// new order.
/// </summary>
public class WoS_targetselection_Component : MonoBehaviour
{
	public int targets_per_round = 3;

	GameObject[] shuffledList = new GameObject[0];
	WoS_target_Component[] items;
	Vector3[] slots;
	bool roundReadyPending;

	uScript_CustomEvent customEvent;
	readonly uScriptAct_SendCustomEvent sendCustomEvent = new uScriptAct_SendCustomEvent();

	public GameObject[] shuffled_list
	{
		get { return shuffledList; }
		set { shuffledList = value ?? new GameObject[0]; }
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
		if (args.EventName == "generateNewRound")
			GenerateRound();
	}

	void GenerateRound()
	{
		// The slots are where the items stand the first time, the wheel's layout.
		if (items == null)
		{
			items = GetComponentsInChildren<WoS_target_Component>(true);
			slots = new Vector3[items.Length];
			for (int i = 0; i < items.Length; i++)
				slots[i] = items[i].transform.position;
		}

		WoS_target_Component[] order = Shuffled(items);
		WoS_target_Component[] targets = Shuffled(items);
		HashSet<WoS_target_Component> chosen = new HashSet<WoS_target_Component>();
		for (int i = 0; i < Mathf.Min(targets_per_round, targets.Length); i++)
			chosen.Add(targets[i]);

		shuffledList = new GameObject[order.Length];
		for (int i = 0; i < order.Length; i++)
		{
			order[i].transform.position = slots[i];
			order[i].is_targeted = chosen.Contains(order[i]);
			shuffledList[i] = order[i].gameObject;
		}

		BeatniksDebugMgr.Log("Wheel round: " + chosen.Count + " targets of " + order.Length);
		roundReadyPending = true;
	}

	void Update()
	{
		if (!roundReadyPending)
			return;

		roundReadyPending = false;
		sendCustomEvent.SendCustomEvent("newRoundReady", uScriptCustomEvent.SendGroup.All, gameObject);
	}

	static T[] Shuffled<T>(T[] source)
	{
		T[] result = (T[])source.Clone();
		for (int i = result.Length - 1; i > 0; i--)
		{
			int j = Random.Range(0, i + 1);
			T swap = result[i];
			result[i] = result[j];
			result[j] = swap;
		}
		return result;
	}
}
