// Stand-in for NGUI's EventDelegate: a call kept as a target and method name (or a raw callback), run by Execute.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Keeps a call either as a script and method name, found by reflection and run by Execute, or as a
/// raw callback for any other delegate; oneShot entries leave a list after their first run.
/// </summary>
[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;
	public bool oneShot = false;

	[NonSerialized] Callback mRawCallback;

	public EventDelegate() { }
	public EventDelegate(Callback call) { Set(call); }
	public EventDelegate(MonoBehaviour target, string methodName) { Set(target, methodName); }

	public MonoBehaviour target { get { return mTarget; } set { mTarget = value; mRawCallback = null; } }
	public string methodName { get { return mMethodName; } set { mMethodName = value; mRawCallback = null; } }

	public bool isValid { get { return mRawCallback != null || (mTarget != null && !string.IsNullOrEmpty(mMethodName)); } }

	void Set(Callback call)
	{
		mTarget = null;
		mMethodName = null;
		mRawCallback = null;
		if (call == null) return;
		// A method of a script is kept by name, as Unity serializes it; anything else stays a raw callback.
		MonoBehaviour mb = call.Target as MonoBehaviour;
		if (mb != null && call.GetInvocationList().Length == 1) { mTarget = mb; mMethodName = call.Method.Name; }
		else mRawCallback = call;
	}

	void Set(MonoBehaviour target, string methodName)
	{
		mRawCallback = null;
		mTarget = target;
		mMethodName = methodName;
	}

	bool Matches(Callback call)
	{
		if (call == null) return false;
		if (mRawCallback != null) return mRawCallback == call;
		return ReferenceEquals(call.Target, mTarget) && call.Method.Name == mMethodName;
	}

	public bool Execute()
	{
		if (mRawCallback != null) { mRawCallback(); return true; }
		if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return false;
		MethodInfo method = FindMethod(mTarget.GetType(), mMethodName);
		if (method == null)
		{
			Debug.LogError("Could not find method '" + mMethodName + "' on " + mTarget.GetType());
			return false;
		}
		// Each parameter gets its own default value, or zero or null when it has none, whereas
		// NGUI passes the parameter values kept on the delegate.
		ParameterInfo[] ps = method.GetParameters();
		object[] args = new object[ps.Length];
		for (int i = 0; i < ps.Length; ++i)
			args[i] = ps[i].HasDefaultValue ? ps[i].DefaultValue : (ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null);
		try { method.Invoke(mTarget, args); }
		catch (TargetInvocationException ex) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw(); }
		return true;
	}

	static MethodInfo FindMethod(Type type, string name)
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		MethodInfo best = null;
		for (Type t = type; t != null; t = t.BaseType)
		{
			foreach (MethodInfo m in t.GetMethods(flags))
			{
				if (m.Name != name || m.IsGenericMethodDefinition) continue;
				if (m.GetParameters().Length == 0) return m;
				if (best == null) best = m;
			}
		}
		return best;
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; )
		{
			EventDelegate del = list[i];
			if (del != null)
			{
				try { del.Execute(); }
				catch (Exception ex) { Debug.LogException(ex); }
				// The callback may have changed the list.
				if (i >= list.Count) break;
				if (list[i] != del) continue;
				if (del.oneShot) { list.RemoveAt(i); continue; }
			}
			++i;
		}
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		EventDelegate del = new EventDelegate(callback);
		list.Clear();
		list.Add(del);
		return del;
	}

	public static void Set(List<EventDelegate> list, EventDelegate del)
	{
		if (list == null) return;
		list.Clear();
		list.Add(del);
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }

	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null) return null;
		foreach (EventDelegate existing in list)
			if (existing != null && existing.Matches(callback)) return existing;
		EventDelegate del = new EventDelegate(callback);
		del.oneShot = oneShot;
		list.Add(del);
		return del;
	}

	public static void Add(List<EventDelegate> list, EventDelegate ev)
	{
		if (list != null && ev != null && !list.Contains(ev)) list.Add(ev);
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return false;
		for (int i = 0; i < list.Count; ++i)
		{
			if (list[i] != null && list[i].Matches(callback)) { list.RemoveAt(i); return true; }
		}
		return false;
	}
}
