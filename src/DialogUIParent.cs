/*
 * Shows this container while it has registered dialogs, and hides it and unregisters its Focusable
 * when the last one leaves. With enqueueChildren set, only the head of the list is active: later
 * dialogs are deactivated on register, and the new head is activated when one leaves. Any blocker
 * forces the container off, and a pending show is carried out once the last blocker is removed.
 */
using UnityEngine;
using System.Collections.Generic;

public class DialogUIParent : MonoBehaviour
{
    public bool enqueueChildren = false;

    private List<DialogUI> children = new List<DialogUI>();
    private HashSet<GameObject> blockers = new HashSet<GameObject>();

    /// <summary>
    /// Set when a show is requested or interrupted while blocked; RemoveBlocker acts on it.
    /// </summary>
    private bool turnOnWhenUnblocked = false;

    /// <summary>
    /// While this is true, Unregister does nothing.
    /// </summary>
    private bool destroying = false;

    void Start()
    {
        // Hides an empty container at startup, while dialogs registered before Start keep it
        // shown.
        if (children.Count == 0)
        {
            TurnOff();
        }
    }

    public void Register(DialogUI dialog)
    {
        // In queued mode, a dialog that arrives while another is present waits inactive.
        if (enqueueChildren && children.Count > 0)
        {
            dialog.gameObject.SetActive(false);
        }

        children.Add(dialog);
        TurnOn();
    }

    public void Unregister(DialogUI dialog)
    {
        if (destroying) return;

        children.Remove(dialog);

        if (children.Count == 0)
        {
            TurnOff();
        }
        else if (enqueueChildren)
        {
            // Activates the next queued dialog; with A and B queued, removing A activates B.
            children[0].gameObject.SetActive(true);
        }
    }

    public void DestroyChildren()
    {
        destroying = true;

        foreach (DialogUI child in children)
        {
            GameObject.Destroy(child.gameObject);
        }

        children.Clear();
        TurnOff();

        destroying = false;
    }

    public bool ContainsDialog(DialogUI dialog)
    {
        return children.Contains(dialog);
    }

    private void TurnOn()
    {
        if (!enqueueChildren && blockers.Count == 0)
        {
            gameObject.SetActive(true);
            if (GetComponent<Focusable>() != null)
            {
                FocusMgr.Instance.RegisterFocusable(GetComponent<Focusable>());
            }
        }
        else if (blockers.Count == 0)
        {
            // In queued mode, this branch also activates the head dialog and clears the pending
            // flag.
            gameObject.SetActive(true);

            if (children.Count > 0)
            {
                children[0].gameObject.SetActive(true);
            }
            gameObject.SetActive(true);
            if (GetComponent<Focusable>() != null)
            {
                FocusMgr.Instance.RegisterFocusable(GetComponent<Focusable>());
            }
            turnOnWhenUnblocked = false;
        }
        else
        {
            // While blocked, the show is deferred until RemoveBlocker clears the last blocker.
            turnOnWhenUnblocked = true;
        }
    }

    private void TurnOff()
    {
        gameObject.SetActive(false);
        if (GetComponent<Focusable>() != null)
        {
            FocusMgr.Instance.UnregisterFocusable(GetComponent<Focusable>());
        }
    }

    public void AddBlocker(GameObject blocker)
    {
        blockers.Add(blocker);

        // A reshow is remembered only if there were dialogs to restore.
        if (children.Count > 0)
        {
            turnOnWhenUnblocked = true;
        }

        TurnOff();
    }

    public void RemoveBlocker(GameObject blocker)
    {
        blockers.Remove(blocker);

        // Blockers form a set, so the same object added twice needs one removal, while two
        // distinct blockers both must go before the container is reshown.
        if (turnOnWhenUnblocked && blockers.Count == 0 && children.Count > 0)
        {
            TurnOn();
        }
    }
}
