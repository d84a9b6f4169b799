/*
 * Mirrors an Unlockable's availability onto a DisableButton, so the button is enabled while
 * available and disabled otherwise.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Unlockable))]
public class DisableButtonUnlockable : MonoBehaviour {

	public Unlockable unlockable;
	public DisableButton disableButton;

	private void Start () {
		// Either reference falls back to a component on the same object when unassigned; the
		// current state is applied before subscribing, so the button is right even if no event
		// ever fires.
		if (!disableButton) { disableButton = GetComponent<DisableButton>(); }
		if (!unlockable) { unlockable = GetComponent<Unlockable>(); }
		if (unlockable.IsAvailable()) {
			UnlockComs();
		}
		else {
			LockComs();
		}
		unlockable.OnAvailable += new DefaultHandler(u_OnAvailable);
		unlockable.OnUnavailable += new DefaultHandler(u_OnUnavailable);
	}

	private void OnDestroy () {
		if (unlockable) {
			unlockable.OnAvailable -= new DefaultHandler(u_OnAvailable);
			unlockable.OnUnavailable -= new DefaultHandler(u_OnUnavailable);
		}
	}

	private void u_OnUnavailable(object sender, EventArgs e) {
		LockComs();
	}

	private void u_OnAvailable(object sender, EventArgs e) {
		UnlockComs();
	}

	private void UnlockComs() {
		disableButton.ButtonEnable();
	}

	private void LockComs() {
		disableButton.ButtonDisable();
	}

}
