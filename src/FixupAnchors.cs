/*
 * At start, anchors this object's UIRect to the nearest UIRoot among its ancestors; if none is
 * found, the anchor is left unchanged.
 */
using UnityEngine;

public class FixupAnchors : MonoBehaviour {
	void Start () {
        UIRect rect = GetComponent<UIRect>();
        UIRoot rootInParent = GetUIRootInParentRecursive(transform.parent);
        if (rootInParent == null) {
            return;
        }
        rect.SetAnchor(rootInParent.gameObject);
	}

    /// <summary>
    /// Checks t itself before its parent, so passing transform.parent skips this object.
    /// </summary>
    UIRoot GetUIRootInParentRecursive(Transform t)
    {
        if (t == null) {
            return null;
        }
        UIRoot r = t.GetComponent<UIRoot>();
        if (r == null) {
            return GetUIRootInParentRecursive(t.parent);
        }
        return r;
    }
}
