/*
 * Each frame springs the parent NGUI scroll view so this object lines up with the panel corner at
 * index 1, offset by half an element. Recenter finds the scroll view lazily and disables the
 * component if there is none; CenterOn measures the offset in panel-local space, zeroes axes the
 * view cannot scroll and starts a SpringPanel toward the corrected position, passing on
 * onFinished.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Interaction/Align Item to Top")]
public class UIAlignItemToTop : MonoBehaviour
{
    public delegate void OnCenterCallback(GameObject centeredObject);

    public float springStrength = 6f;

    public float elementHeight;

    public SpringPanel.OnFinished onFinished;

    private UIScrollView mScrollView;

    [ContextMenu("Execute")]
    public void Recenter()
    {
        if (mScrollView == null)
        {
            mScrollView = NGUITools.FindInParents<UIScrollView>(base.gameObject);
            if (mScrollView == null)
            {
                Debug.LogWarning(GetType() + " requires " + typeof(UIScrollView) + " on a parent object in order to work", this);
                base.enabled = false;
                return;
            }
        }
        if (mScrollView.panel == null)
        {
            return;
        }
        Transform cachedTransform = base.transform;
        // An object with no children is left where it is.
        if (cachedTransform.childCount == 0)
        {
            return;
        }
        Vector3[] worldCorners = mScrollView.panel.worldCorners;
        // NGUI orders worldCorners bottom-left, top-left, top-right, bottom-right, so index 1 is
        // the top-left corner.
        Vector3 panelCenter = worldCorners[1];
        Transform target = base.transform;
        CenterOn(target, panelCenter);
    }

    private void CenterOn(Transform target, Vector3 panelCenter)
    {
        if (target != null && mScrollView != null && mScrollView.panel != null)
        {
            Transform cachedTransform = mScrollView.panel.cachedTransform;
            Vector3 vector = cachedTransform.InverseTransformPoint(target.position);
            Vector3 vector2 = cachedTransform.InverseTransformPoint(panelCenter);
            Vector3 b = vector - vector2;
            // Example: target y -100 and corner y 200 give -300, plus 20 for elementHeight 40 is
            // -280, so a panel at y 0 springs to y 280.
            b.y += elementHeight / 2f;
            if (!mScrollView.canMoveHorizontally)
            {
                b.x = 0f;
            }
            if (!mScrollView.canMoveVertically)
            {
                b.y = 0f;
            }
            b.z = 0f;
            Vector3 vector3 = cachedTransform.localPosition - b;
            SpringPanel springPanel = SpringPanel.Begin(mScrollView.panel.cachedGameObject, vector3, springStrength);
            springPanel.onFinished = onFinished;
        }
    }

    private void Update()
    {
        Recenter();
    }

    /// <summary>
    /// Aims at any transform, but does nothing until Recenter has found the scroll view.
    /// </summary>
    public void CenterOn(Transform target)
    {
        if (mScrollView != null && mScrollView.panel != null)
        {
            Vector3[] worldCorners = mScrollView.panel.worldCorners;
            Vector3 panelCenter = worldCorners[1];
            CenterOn(target, panelCenter);
        }
    }
}
