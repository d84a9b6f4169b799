// Stand-in for NGUI's UIWidget: keeps colour, alpha, size, depth and its panel and draw call; no drawing.
using System;
using UnityEngine;

public class UIWidget : UIRect
{
	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;
	[SerializeField] protected float mAspectRatio = 1f;

	[NonSerialized] UIPanel mPanel;
	[NonSerialized] UIDrawCall mDrawCall;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public float alpha
	{
		get { return mColor.a; }
		set { Color c = mColor; c.a = value; mColor = c; }
	}

	public int width
	{
		get { return mWidth; }
		set { SetDimensions(value, mHeight); }
	}

	public int height
	{
		get { return mHeight; }
		set { SetDimensions(mWidth, value); }
	}

	public int depth
	{
		get { return mDepth; }
		set { if (mDepth != value) { mDepth = value; UIPanel.SetDirty(); } }
	}

	public float aspectRatio
	{
		get { return mAspectRatio; }
		set { mAspectRatio = value; }
	}

	public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }

	public void SetDimensions(int w, int h)
	{
		w = Mathf.Max(2, w);
		h = Mathf.Max(2, h);
		if (w == mWidth && h == mHeight) return;
		mWidth = w;
		mHeight = h;
		OnResize();
	}

	protected virtual void OnResize() { }

	// The nearest panel above (or on) this widget's object.
	public UIPanel panel
	{
		get
		{
			if (mPanel == null || !IsUnder(mPanel))
			{
				UIPanel found = NGUITools.FindInParents<UIPanel>(gameObject);
				if (found != mPanel) { mPanel = found; UIPanel.SetDirty(); }
			}
			return mPanel;
		}
	}

	bool IsUnder(UIPanel p)
	{
		Transform target = p.transform;
		for (Transform t = transform; t != null; t = t.parent)
		{
			if (t == target) return true;
			// A nearer panel takes the widget over.
			UIPanel other = t.GetComponent<UIPanel>();
			if (other != null && other != p) return false;
		}
		return false;
	}

	public UIDrawCall drawCall
	{
		get { return mDrawCall; }
		internal set { mDrawCall = value; }
	}

	// Corners in the object's own space, centred on it: bottom-left, top-left, top-right, bottom-right.
	internal Vector3[] localCorners
	{
		get
		{
			// The corners are always centred on the object because this stub has no pivot. NGUI's
			// UIWidget places them by its pivot, which gives the same corners only for its default
			// Center pivot.
			float x = mWidth * 0.5f, y = mHeight * 0.5f;
			return new Vector3[] { new Vector3(-x, -y), new Vector3(-x, y), new Vector3(x, y), new Vector3(x, -y) };
		}
	}

	internal Vector3[] worldCorners
	{
		get
		{
			Vector3[] corners = localCorners;
			for (int i = 0; i < 4; ++i) corners[i] = transform.TransformPoint(corners[i]);
			return corners;
		}
	}

	protected virtual void OnEnable()
	{
		mDrawCall = null;
		UIPanel.SetDirty();
	}

	protected virtual void OnDisable()
	{
		mDrawCall = null;
		UIPanel.SetDirty();
	}
}
