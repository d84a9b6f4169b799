/*
 * Parents tutorial arrows under this panel and keeps its depth one above the highest panel depth
 * among the arrows' targets, or at its starting depth when no arrows remain. AddArrow and
 * RemoveArrow rerun the depth pass, which needs Start to have created the list first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UITutorialArrowRoot : MonoBehaviour
{
    private List<TutorialArrow> arrows;

    private int initialDepth;

    private UIPanel panel;

    private void Start()
    {
        panel = GetComponent<UIPanel>();
        arrows = new List<TutorialArrow>();

        initialDepth = panel.depth;
    }

    public void AddArrow(TutorialArrow arrow)
    {
        arrows.Add(arrow);
        arrow.SetRoot(this);
        arrow.transform.parent = base.transform;
        StartCoroutine(AssignDepth());
    }

    public IEnumerator AssignDepth()
    {
        bool unassigned = true;
        while (unassigned)
        {
            if (arrows.Count == 0)
            {
                panel.depth = initialDepth;
            }
            else
            {
                int highestDepth = initialDepth;
                bool notReady = false;
                foreach (TutorialArrow a in arrows)
                {
                    Transform target = a.GetTarget();
                    // Targets not yet found, or without a UIWidget, are ignored.
                    if (target == null)
                    {
                        continue;
                    }
                    UIWidget arrowWidget = target.GetComponent<UIWidget>();
                    if (arrowWidget != null)
                    {
                        if (arrowWidget.panel != null)
                        {
                            highestDepth = Mathf.Max(arrowWidget.panel.depth, highestDepth);
                            continue;
                        }
                        // A widget with no panel yet stops the pass, which waits until the end of
                        // the frame and then starts over.
                        notReady = true;
                        break;
                    }
                }
                if (notReady)
                {
                    yield return new WaitForEndOfFrame();
                    continue;
                }
                // Example: starting depth 5 and target panels at 3 and 8 give depth 9.
                panel.depth = highestDepth + 1;
            }
            unassigned = false;
        }
    }

    public void RemoveArrow(TutorialArrow arrow)
    {
        if (arrows.Remove(arrow))
        {
            StartCoroutine(AssignDepth());
        }
    }
}
