// Stand-in for NGUI's UIScrollBar: a slider that also keeps the size of its bar (the visible share of a scroll view).
using UnityEngine;

public class UIScrollBar : UISlider
{
	[SerializeField] protected float mSize = 1f;

	public float barSize
	{
		get { return mSize; }
		set { mSize = Mathf.Clamp01(value); }
	}
}
