// Stand-in for NGUI's UIDragScrollView: passes presses and drags on its object to the scroll view above it.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	UIScrollView Find()
	{
		if (scrollView == null) scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
		return scrollView;
	}

	protected virtual void OnPress(bool pressed)
	{
		if (enabled && gameObject.activeInHierarchy && Find() != null) scrollView.Press(pressed);
	}

	protected virtual void OnDrag(Vector2 delta)
	{
		if (enabled && gameObject.activeInHierarchy && Find() != null) scrollView.Drag(delta);
	}
}
