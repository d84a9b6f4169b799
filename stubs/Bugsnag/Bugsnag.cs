// Stand-in for the Bugsnag Unity notifier (Bugsnag): keeps the context, the user and the metadata tabs; a notify is logged, not sent.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Bugsnag {
	static readonly Dictionary<string, Dictionary<string, string>> tabs = new Dictionary<string, Dictionary<string, string>>();

	public static string Context { get; set; }

	public static void SetUser(string userId, string email, string name) {
		AddToTab("user", "id", userId);
		AddToTab("user", "email", email);
		AddToTab("user", "name", name);
	}

	public static void AddToTab(string tabName, string attributeName, string attributeValue) {
		if (!tabs.TryGetValue(tabName, out Dictionary<string, string> tab)) tabs[tabName] = tab = new Dictionary<string, string>();
		tab[attributeName] = attributeValue;
	}

	public static void ClearTab(string tabName) { tabs.Remove(tabName); }

	public static void Notify(Exception e) {
		Debug.Log("Bugsnag notify (context " + (Context ?? "none") + "): " + e);
	}

	// Test hooks: the metadata held (the user is the tab "user"), and back to none.
	public static Dictionary<string, Dictionary<string, string>> TestMetadata { get { return tabs.ToDictionary(t => t.Key, t => new Dictionary<string, string>(t.Value)); } }
	public static void TestReset() { tabs.Clear(); Context = null; }
}
