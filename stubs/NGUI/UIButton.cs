// Stand-in for NGUI's UIButton: when clicked while enabled it runs its onClick list; no colour tinting.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	[SerializeField] bool mDisabled = false;

	// Enabled component, not switched off, and its collider (when it has one) on.
	public bool isEnabled
	{
		get
		{
			if (!enabled || mDisabled) return false;
			Collider col = GetComponent<Collider>();
			return col == null || col.enabled;
		}
		set
		{
			mDisabled = !value;
			Collider col = GetComponent<Collider>();
			if (col != null) col.enabled = value;
		}
	}

	protected virtual void OnClick()
	{
		if (isEnabled && gameObject.activeInHierarchy) EventDelegate.Execute(onClick);
	}
}
