// Stand-in for NGUI's UIPanel: keeps depth and clip region, answers visibility and hands out render queues; no drawing.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIPanel : UIRect
{
	internal static readonly List<UIPanel> list = new List<UIPanel>();
	static bool sDirty = true;
	static readonly List<UIWidget> sAssigned = new List<UIWidget>();

	public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
	public int startingRenderQueue = 3000;

	[SerializeField] int mDepth = 0;
	[SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	[SerializeField] Vector2 mClipOffset = new Vector2(0f, 0f);

	public int depth
	{
		get { return mDepth; }
		set { if (mDepth != value) { mDepth = value; SetDirty(); } }
	}

	// Centre (x, y) and size (z, w) of the clip area in the panel's space, before the offset.
	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set { mClipOffset = value; }
	}

	public Vector4 finalClipRegion
	{
		get { return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w); }
	}

	// Corners of the clip area in world space: bottom-left, top-left, top-right, bottom-right.
	public Vector3[] worldCorners
	{
		get
		{
			Vector4 r = finalClipRegion;
			float x0 = r.x - r.z * 0.5f, x1 = r.x + r.z * 0.5f;
			float y0 = r.y - r.w * 0.5f, y1 = r.y + r.w * 0.5f;
			Transform t = transform;
			return new Vector3[] {
				t.TransformPoint(new Vector3(x0, y0)),
				t.TransformPoint(new Vector3(x0, y1)),
				t.TransformPoint(new Vector3(x1, y1)),
				t.TransformPoint(new Vector3(x1, y0)),
			};
		}
	}

	// A widget is visible when it is shown and, on a clipping panel, overlaps the clip area.
	public bool IsVisible(UIWidget w)
	{
		if (w == null || !w.enabled || !w.gameObject.activeInHierarchy || w.alpha < 0.001f) return false;
		if (clipping == UIDrawCall.Clipping.None) return true;
		Vector4 r = finalClipRegion;
		float minX = float.MaxValue, maxX = float.MinValue, minY = float.MaxValue, maxY = float.MinValue;
		foreach (Vector3 corner in w.worldCorners)
		{
			Vector3 p = transform.InverseTransformPoint(corner);
			minX = Mathf.Min(minX, p.x); maxX = Mathf.Max(maxX, p.x);
			minY = Mathf.Min(minY, p.y); maxY = Mathf.Max(maxY, p.y);
		}
		return maxX >= r.x - r.z * 0.5f && minX <= r.x + r.z * 0.5f && maxY >= r.y - r.w * 0.5f && minY <= r.y + r.w * 0.5f;
	}

	internal static void SetDirty() { sDirty = true; }

	// Gives every shown widget a draw call: panels by depth, then widgets by depth, one queue each.
	public void RebuildAllDrawCalls()
	{
		sDirty = false;
		foreach (UIWidget w in sAssigned)
			if (!ReferenceEquals(w, null)) w.drawCall = null;
		sAssigned.Clear();
		list.RemoveAll(p => p == null);

		int queue = list.Count > 0 ? list.Min(p => p.startingRenderQueue) : startingRenderQueue;
		foreach (UIPanel p in list.OrderBy(p => p.mDepth).ToList())
		{
			if (!p.enabled || !p.gameObject.activeInHierarchy) continue;
			List<UIWidget> widgets = p.GetComponentsInChildren<UIWidget>()
				.Where(w => w.enabled && w.panel == p)
				.OrderBy(w => w.depth).ToList();
			UIDrawCall dc = null;
			for (int i = 0; i < widgets.Count; ++i)
			{
				if (dc == null || widgets[i].depth != widgets[i - 1].depth) dc = new UIDrawCall(p, queue++);
				widgets[i].drawCall = dc;
				sAssigned.Add(widgets[i]);
			}
		}
	}

	protected virtual void OnEnable()
	{
		if (!list.Contains(this)) list.Add(this);
		SetDirty();
	}

	protected virtual void OnDisable()
	{
		list.Remove(this);
		SetDirty();
	}

	protected virtual void LateUpdate()
	{
		if (sDirty) RebuildAllDrawCalls();
	}
}
