/*
 * Forwards anchor-position requests to the assigned component, cast in Start to
 * ITutorialFocusable; a component that does not implement it gives null.
 */
using UnityEngine;

public class TutorialFocusable : MonoBehaviour
{
    public MonoBehaviour focusable;

    private ITutorialFocusable focusableTarget;

    private void Start()
    {
        focusableTarget = (focusable as ITutorialFocusable);
    }

    public Vector3 GetTutorialAnchorPosition()
    {
        return focusableTarget.GetTutorialAnchorPosition();
    }
}
