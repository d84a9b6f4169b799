// Stand-in for NGUI's UIToggle: keeps its value, shows or hides its active sprite, keeps one toggle of a group on and fires onChange.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	static readonly List<UIToggle> list = new List<UIToggle>();
	static UIToggle current;

	public int group = 0;
	public UIWidget activeSprite;
	public bool startsActive = false;
	public bool optionCanBeNone = false;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[NonSerialized] bool mIsActive = true;
	[NonSerialized] bool mStarted = false;

	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set
		{
			if (!mStarted) startsActive = value;
			// In a group, one toggle stays on unless the group may have none.
			else if (group == 0 || value || optionCanBeNone) Set(value);
		}
	}

	public void Set(bool state)
	{
		if (!mStarted)
		{
			mIsActive = state;
			startsActive = state;
			ShowSprite(state);
			return;
		}
		if (mIsActive == state) return;

		if (group != 0 && state)
		{
			list.RemoveAll(t => t == null);
			foreach (UIToggle other in list.ToArray())
				if (other != this && other.group == group) other.Set(false);
		}

		mIsActive = state;
		ShowSprite(state);

		if (current == null)
		{
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = null; }
		}
	}

	void ShowSprite(bool state)
	{
		if (activeSprite != null) activeSprite.alpha = state ? 1f : 0f;
	}

	protected virtual void OnEnable() { if (!list.Contains(this)) list.Add(this); }

	protected virtual void OnDisable() { list.Remove(this); }

	protected virtual void Start()
	{
		mIsActive = !startsActive;
		mStarted = true;
		Set(startsActive);
	}

	protected virtual void OnClick()
	{
		if (enabled && gameObject.activeInHierarchy) value = !value;
	}
}
