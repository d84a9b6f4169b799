/*
 * Registers a dialog with its DialogUIParent when the parent is set and unregisters it on destroy,
 * so the parent can hide or show its next queued dialog.
 */
using UnityEngine;

public class DialogUI : MonoBehaviour
{
    private DialogUIParent parent;

    public virtual void SetDialogUIParent(DialogUIParent parent)
    {
        this.parent = parent;
        if (parent)
        {
            parent.Register(this);
        }
    }

    private void OnDestroy()
    {
        if (parent)
        {
            parent.Unregister(this);
        }
    }
}
