/*
 * Keeps a scroll bar reference, taking this object's own UIScrollBar at Start if unset.
 */
using UnityEngine;

public class InfiniteListScrollBar : MonoBehaviour {

	public UIScrollBar scrollBar;
	public InfiniteListPopulator populator;
	// Use this for initialization
	void Start () {
		if (scrollBar == null)
		{
			scrollBar = GetComponent<UIScrollBar>();
		}
	}
}
