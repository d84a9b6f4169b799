// Stand-in for NGUI's UIInput: keeps its value (within characterLimit), shows it or the default text on its label, keeps the selection and fires onChange and onSubmit; no keyboard.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	internal static UIInput current;
	internal static UIInput selection;

	public UILabel label;
	public int characterLimit = 0;
	public bool selectAllTextOnFocus = true;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] protected string mValue = string.Empty;
	[SerializeField] protected string mDefaultText = string.Empty;

	[NonSerialized] bool mDoInit = true;
	[NonSerialized] int mSelectionStart = 0;
	[NonSerialized] int mSelectionEnd = 0;

	public string defaultText
	{
		get { Init(); return mDefaultText; }
		set { Init(); mDefaultText = value ?? string.Empty; UpdateLabel(); }
	}

	public string value
	{
		get { Init(); return mValue; }
		set
		{
			Init();
			string v = value ?? string.Empty;
			if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
			if (v == mValue) { UpdateLabel(); return; }
			mValue = v;
			mSelectionStart = mSelectionEnd = v.Length;
			UpdateLabel();
			ExecuteOnChange();
		}
	}

	public bool isSelected { get { return selection == this; } }

	// The selected range of the text (start == end is a caret).
	public int selectionStart { get { return isSelected ? Mathf.Min(mSelectionStart, mValue.Length) : mValue.Length; } }
	public int selectionEnd { get { return isSelected ? Mathf.Min(mSelectionEnd, mValue.Length) : mValue.Length; } }

	public void Submit()
	{
		if (!NGUITools.GetActive(this)) return;
		UIInput before = current;
		current = this;
		try { EventDelegate.Execute(onSubmit); }
		finally { current = before; }
	}

	void ExecuteOnChange()
	{
		UIInput before = current;
		current = this;
		try { EventDelegate.Execute(onChange); }
		finally { current = before; }
	}

	// The label's first text is the default text, as set up in the scene.
	void Init()
	{
		if (!mDoInit) return;
		mDoInit = false;
		if (label != null && string.IsNullOrEmpty(mDefaultText)) mDefaultText = label.text;
	}

	void UpdateLabel()
	{
		if (label == null) return;
		label.text = string.IsNullOrEmpty(mValue) && !isSelected ? mDefaultText : mValue;
	}

	protected virtual void Start()
	{
		Init();
		UpdateLabel();
	}

	// NGUI reads the keyboard here; the stand-in has none (the value is set through value, Insert and Submit).
	protected virtual void Update() { }

	// NGUI's keyboard path: typed text replaces the selection (the typed line "send PATH Insert TEXT").
	protected virtual void Insert(string text)
	{
		string v = value;
		value = v.Substring(0, selectionStart) + text + v.Substring(selectionEnd);
	}

	protected virtual void OnSelect(bool isSelected)
	{
		Init();
		if (isSelected)
		{
			if (!enabled) return;
			selection = this;
			mSelectionStart = selectAllTextOnFocus ? 0 : mValue.Length;
			mSelectionEnd = mValue.Length;
		}
		else if (selection == this)
		{
			selection = null;
		}
		UpdateLabel();
	}

	// Pressing the input selects it.
	protected virtual void OnPress(bool isPressed)
	{
		if (isPressed && NGUITools.GetActive(this)) UICamera.selectedObject = gameObject;
	}

	protected virtual void OnDisable()
	{
		if (selection == this) selection = null;
	}
}
