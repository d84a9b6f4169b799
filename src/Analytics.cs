using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// The game's analytics wrapper: named events with optional properties, user properties and
/// revenue. The analytics service is not part of this build, so each call logs what it would send.
/// </summary>
public class Analytics : MonoBehaviour
{
	public static Analytics Instance { get; private set; }

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public void PostEvent(string eventName, Dictionary<string, object> properties = null)
	{
		Send("event " + eventName, properties);
	}

	/// <summary>
	/// As PostEvent, with the time added as "timestamp": whole seconds after Utl.epoch, in UTC. The
	/// caller's dictionary is not changed.
	/// </summary>
	public void PostEventWithTimestamp(string eventName, Dictionary<string, object> properties = null)
	{
		Dictionary<string, object> stamped = properties == null ? new Dictionary<string, object>() : new Dictionary<string, object>(properties);
		stamped["timestamp"] = (long)(DateTime.UtcNow - Utl.epoch).TotalSeconds;
		Send("event " + eventName, stamped);
	}

	/// <summary>
	/// Sets one property of the user, replacing its old value.
	/// </summary>
	public void PostSetOne(string property, int value)
	{
		Send("set " + property + "=" + value, null);
	}

	public void ReportIAP(float price, string productId)
	{
		Send("revenue " + price + " for " + productId, null);
	}

	private void Send(string what, Dictionary<string, object> properties)
	{
		StringBuilder sb = new StringBuilder("Analytics: ");
		sb.Append(what);
		if (properties != null && properties.Count > 0)
		{
			sb.Append(" {");
			bool first = true;
			foreach (KeyValuePair<string, object> kvp in properties)
			{
				if (!first)
				{
					sb.Append(", ");
				}
				first = false;
				sb.Append(kvp.Key).Append('=').Append(kvp.Value);
			}
			sb.Append('}');
		}
		BeatniksDebugMgr.Log(sb.ToString());
	}
}
