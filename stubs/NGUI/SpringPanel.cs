// Stand-in for NGUI's SpringPanel: springs a panel (and its scroll view's content) to a target position, then fires onFinished.
using System;
using UnityEngine;

/// <summary>
/// Eases toward target by 1 - e^(-strength·dt) of the gap each frame; within 0.01 it snaps, stops
/// and fires onFinished.
/// </summary>
public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	[NonSerialized] public OnFinished onFinished;

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}

	protected virtual void Update()
	{
		Vector3 before = transform.localPosition;
		float t = 1f - (float)Math.Exp(-strength * Time.unscaledDeltaTime);
		Vector3 after = Vector3.Lerp(before, target, t);
		bool done = (after - target).magnitude < 0.01f;
		if (done) after = target;

		UIScrollView sv = GetComponent<UIScrollView>();
		if (sv != null) sv.MoveRelative(after - before);
		else
		{
			transform.localPosition = after;
			UIPanel p = GetComponent<UIPanel>();
			if (p != null)
			{
				Vector2 co = p.clipOffset;
				co.x -= after.x - before.x;
				co.y -= after.y - before.y;
				p.clipOffset = co;
			}
		}
		if (sv != null) sv.UpdateScrollbarsNow();

		if (done)
		{
			enabled = false;
			if (onFinished != null) onFinished();
		}
	}
}
