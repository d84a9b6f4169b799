// Stand-in for NGUI's UIGrid: lays its children out in order in fixed-size cells (at once or by SpringPosition).
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Places children in cells from the grid's origin, across then down; with maxPerLine 3 the fourth
/// child goes to (0, -cellHeight), and with 0 all share one line.
/// </summary>
public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public enum Sorting
	{
		None,
		Alphabetic,
		Horizontal,
		Vertical,
		Custom,
	}

	public delegate void OnReposition();

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool animateSmoothly = false;
	public bool hideInactive = false;
	public bool keepWithinPanel = false;
	[NonSerialized] public OnReposition onReposition;

	// The children to lay out, in layout order.
	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
		}
		switch (sorting)
		{
			case Sorting.Alphabetic: list.Sort((a, b) => string.CompareOrdinal(a.name, b.name)); break;
			case Sorting.Horizontal: list.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x)); break;
			case Sorting.Vertical: list.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y)); break;
			case Sorting.Custom: Sort(list); break;
		}
		return list;
	}

	protected virtual void Sort(List<Transform> list) { }

	public virtual void Reposition()
	{
		ResetPosition(GetChildList());
		if (keepWithinPanel)
		{
			UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
			if (sv != null) sv.RestrictWithinBounds(true);
		}
		if (onReposition != null) onReposition();
	}

	// Rows (or columns) of maxPerLine cells, going right and down from this object's origin.
	protected virtual void ResetPosition(List<Transform> list)
	{
		int line = 0, slot = 0;
		foreach (Transform t in list)
		{
			float z = t.localPosition.z;
			Vector3 pos = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * slot, -cellHeight * line, z)
				: new Vector3(cellWidth * line, -cellHeight * slot, z);
			if (animateSmoothly) SpringPosition.Begin(t.gameObject, pos, 15f);
			else t.localPosition = pos;
			if (maxPerLine > 0 && ++slot >= maxPerLine) { slot = 0; ++line; }
			else if (maxPerLine <= 0) ++slot;
		}
	}

	protected virtual void Start()
	{
		// The first layout is always placed at once, even with animateSmoothly set.
		bool smooth = animateSmoothly;
		animateSmoothly = false;
		Reposition();
		animateSmoothly = smooth;
	}
}
