/*
 * Uses its own GameObject as an input blocker: showing it registers its Focusable with FocusMgr,
 * and hiding it unregisters that Focusable. Because of the active-state checks, a repeated Block
 * or Unblock call does nothing.
 */
using UnityEngine;

public class ChartboostInputBlocker : MonoBehaviour {

    public static ChartboostInputBlocker Instance {get; private set;}

    public Focusable focusable;
    public UIPanel panel;

    public void SetInstance() {
        Instance = this;
    }
    void Awake() 
    {
        Instance = this;
    }

    public void Block() {
        if (gameObject.activeSelf) {
            return;
        }

        FocusMgr.Instance.RegisterFocusable(focusable);
        gameObject.SetActive(true);
    }

    public void Unblock() {
        if (!gameObject.activeSelf) {
            return;
        }
        FocusMgr.Instance.UnregisterFocusable(focusable);
        gameObject.SetActive(false);
    }
}
