// Stand-in for the NGUI "infinite list" add-on's InfiniteItemBehavior: one recycled row, filled by its populator through UpdateWithData.
using System;
using UnityEngine;

public class InfiniteItemBehavior : MonoBehaviour
{
	public UIPanel panel;

	[NonSerialized] internal InfiniteListPopulator listPopulator;
	[NonSerialized] internal int itemDataIndex = -1;

	public virtual void Start()
	{
		if (panel == null) panel = NGUITools.FindInParents<UIPanel>(gameObject);
	}

	public virtual void UpdateWithData(object data) { }

	// Whether any widget of the row shows inside the panel.
	public virtual bool verifyVisibility()
	{
		if (panel == null) return false;
		foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
			if (panel.IsVisible(w)) return true;
		return false;
	}

	// A row with no UIDragScrollView of its own still drags its list.
	UIScrollView DragTarget()
	{
		if (GetComponent<UIDragScrollView>() != null || listPopulator == null || !listPopulator.scrollable) return null;
		return listPopulator.scrollView;
	}

	protected virtual void OnClick() { }

	protected virtual void OnPress(bool isPressed)
	{
		UIScrollView sv = DragTarget();
		if (sv != null) sv.Press(isPressed);
	}

	protected virtual void OnDrag(Vector2 delta)
	{
		UIScrollView sv = DragTarget();
		if (sv != null) sv.Drag(delta);
	}
}
