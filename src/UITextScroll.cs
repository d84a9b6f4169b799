/*
 * Scrolls a label wider than its parent panel's clip region back and forth, pausing edgePauseTime
 * seconds at each end; narrower labels stay put. OnLabelDataUpdated realigns the label's left edge
 * to the region and rechecks the width.
 */
using UnityEngine;

public class UITextScroll : MonoBehaviour
{
    public float scrollSpeed = 1f;

    public float edgePauseTime = 1f;

    private Vector3 originalPosition;

    private Vector3 defaultPosition;

    private UILabel label;

    private UIPanel boundingPanel;

    private bool scroll;

    private bool moveRight;

    private float edgePause;

    private void Awake()
    {
        label = GetComponent<UILabel>();
        boundingPanel = NGUITools.FindInParents<UIPanel>(base.gameObject);
        defaultPosition = base.transform.localPosition;
        scroll = (label.localSize.x > boundingPanel.baseClipRegion.z);
    }

    public void OnLabelDataUpdated()
    {
        defaultPosition.x = boundingPanel.baseClipRegion.x - boundingPanel.baseClipRegion.z / 2f + label.localSize.x / 2f;
        base.transform.localPosition = defaultPosition;
        scroll = (label.localSize.x > boundingPanel.baseClipRegion.z);
    }

    private void Update()
    {
        if (!scroll)
        {
            return;
        }
        // moveRight starts false, so the first pass moves left.
        if (edgePause > 0f)
        {
            edgePause -= Time.deltaTime;
        }
        else if (moveRight)
        {
            Vector3 localPosition = base.transform.localPosition;
            localPosition.x += scrollSpeed * Time.deltaTime;
            base.transform.localPosition = localPosition;
            if (localPosition.x - label.localSize.x / 2f > boundingPanel.baseClipRegion.x - boundingPanel.baseClipRegion.z / 2f)
            {
                edgePause = edgePauseTime;
                moveRight = false;
            }
        }
        else
        {
            Vector3 localPosition2 = base.transform.localPosition;
            localPosition2.x -= scrollSpeed * Time.deltaTime;
            base.transform.localPosition = localPosition2;
            // Example: region x 0, width 200 and a 300-wide label starting centered at 50 turns at
            // center -50, then moves right until its center passes 50.
            if (localPosition2.x + label.localSize.x / 2f <= boundingPanel.baseClipRegion.x + boundingPanel.baseClipRegion.z / 2f)
            {
                edgePause = edgePauseTime;
                moveRight = true;
            }
        }
    }
}
