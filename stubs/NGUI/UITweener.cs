// Stand-in for NGUI's UITweener: the base of tweens; moves a factor from 0 to 1 over its duration, then sets the end value, stops and fires onFinished.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;
	public bool ignoreTimeScale = true;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	[NonSerialized] float mFactor = 0f;

	public float tweenFactor
	{
		get { return mFactor; }
		set { mFactor = Mathf.Clamp01(value); }
	}

	protected virtual void Update()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		mFactor = duration > 0f ? Mathf.Clamp01(mFactor + delta / duration) : 1f;
		if (mFactor < 1f)
		{
			Sample(mFactor, false);
			return;
		}
		Sample(1f, true);
		enabled = false;
		EventDelegate.Execute(onFinished);
	}

	public void Sample(float factor, bool isFinished)
	{
		OnUpdate(Mathf.Clamp01(factor), isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	// Restarts (or adds) the tween of type T on the object.
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.mFactor = 0f;
		comp.duration = duration;
		comp.enabled = true;
		return comp;
	}
}
