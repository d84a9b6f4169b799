// Stand-in for NGUI's UITable: lays its children out in order in rows and columns sized by their widgets' bounds.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
	public enum Direction
	{
		Down,
		Up,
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

	public int columns = 0;
	public Direction direction = Direction.Down;
	public Sorting sorting = Sorting.None;
	public bool hideInactive = true;
	public bool keepWithinPanel = false;
	public Vector2 padding = Vector2.zero;
	[NonSerialized] public OnReposition onReposition;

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
			// Ordinal order puts every capital before any lowercase letter, so "Zeta" comes before
			// "alpha". NGUI sorts by name with string.Compare, which is culture-aware and puts
			// "alpha" first.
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
		List<Transform> list = GetChildList();
		if (list.Count > 0) RepositionVariableSize(list);
		if (keepWithinPanel)
		{
			UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
			if (sv != null) sv.RestrictWithinBounds(true);
		}
		if (onReposition != null) onReposition();
	}

	// Each column is as wide and each row as tall as its largest child (columns 0: a single row).
	protected void RepositionVariableSize(List<Transform> children)
	{
		int cols = columns > 0 ? columns : children.Count;
		int rows = (children.Count + cols - 1) / cols;
		Bounds[] bounds = new Bounds[children.Count];
		float[] colWidth = new float[cols];
		float[] rowHeight = new float[rows];
		for (int i = 0; i < children.Count; ++i)
		{
			Transform t = children[i];
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t, !hideInactive);
			Vector3 scale = t.localScale;
			b = new Bounds(Vector3.Scale(b.center, scale), Vector3.Scale(b.size, scale));
			bounds[i] = b;
			colWidth[i % cols] = Mathf.Max(colWidth[i % cols], b.size.x);
			rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], b.size.y);
		}
		for (int i = 0; i < children.Count; ++i)
		{
			int c = i % cols, r = i / cols;
			float x = padding.x, y = padding.y;
			for (int k = 0; k < c; ++k) x += colWidth[k] + padding.x * 2f;
			for (int k = 0; k < r; ++k) y += rowHeight[k] + padding.y * 2f;
			Transform t = children[i];
			Bounds b = bounds[i];
			float py = direction == Direction.Down ? -y - b.max.y : y - b.min.y;
			t.localPosition = new Vector3(x - b.min.x, py, t.localPosition.z);
		}
	}

	protected virtual void Start() { Reposition(); }
}
