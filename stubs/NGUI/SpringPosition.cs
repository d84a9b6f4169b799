// Stand-in for NGUI's SpringPosition: springs an object's local position to a target, then fires onFinished.
using System;
using UnityEngine;

/// <summary>
/// Eases toward target each frame; within 0.01 it snaps, disables itself and fires onFinished.
/// </summary>
public class SpringPosition : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	[NonSerialized] public OnFinished onFinished;

	public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPosition sp = go.GetComponent<SpringPosition>();
		if (sp == null) sp = go.AddComponent<SpringPosition>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}

	protected virtual void Update()
	{
		float t = 1f - (float)Math.Exp(-strength * Time.unscaledDeltaTime);
		Vector3 pos = Vector3.Lerp(transform.localPosition, target, t);
		bool done = (pos - target).magnitude < 0.01f;
		transform.localPosition = done ? target : pos;
		if (done)
		{
			enabled = false;
			if (onFinished != null) onFinished();
		}
	}
}
