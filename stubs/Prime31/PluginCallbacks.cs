// Not a plugin type: runs the plugin stand-ins' answers (Prime31, Chartboost) after the call that asked, in a frame's Update, as their native side answers through UnitySendMessage.
using System;
using System.Collections.Generic;
using UnityEngine;

internal static class PluginCallbacks {
	static readonly List<Action> queue = new List<Action>();
	static GameObject runner;

	public static void Later(Action answer) {
		if (runner == null) {
			// A runner that is gone was ended with its world (a reset): that world's answers go with it.
			if (!ReferenceEquals(runner, null)) lock (queue) queue.Clear();
			runner = new GameObject("PluginCallbacks");
			UnityEngine.Object.DontDestroyOnLoad(runner);
			runner.AddComponent<PluginCallbackRunner>();
		}
		lock (queue) queue.Add(answer);
	}

	internal static void RunQueued() {
		Action[] now;
		lock (queue) { now = queue.ToArray(); queue.Clear(); }
		foreach (Action answer in now) {
			try { answer(); }
			catch (Exception e) { Debug.LogException(e); }
		}
	}
}

internal class PluginCallbackRunner : MonoBehaviour {
	void Update() { PluginCallbacks.RunQueued(); }
}
