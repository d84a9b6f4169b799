// Stand-in for NGUI's NGUITools: the helpers the scripts call (finding a component in the parents, showing a widget).
using UnityEngine;

public static class NGUITools
{
	// The component on this object or the nearest parent that has one.
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	// Shows or hides the widget's object (the scripts call it on a widget, e.g. UIToggle.activeSprite).
	public static void SetActive(this UIWidget widget, bool state)
	{
		if (widget != null) widget.gameObject.SetActive(state);
	}

	internal static bool GetActive(Behaviour mb)
	{
		return mb != null && mb.enabled && mb.gameObject.activeInHierarchy;
	}
}
