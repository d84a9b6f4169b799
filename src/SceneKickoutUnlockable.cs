/*
 * Calls HUDMgr.Instance.GoBack when the Unlockable is unavailable at Start, and, if
 * kickOutImmediately is set, again whenever it later becomes unavailable.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Unlockable))]
public class SceneKickoutUnlockable : MonoBehaviour {

	public Unlockable unlockable;
	public bool kickOutImmediately;

	private void Start () {
		if (kickOutImmediately) {
			unlockable.OnUnavailable += new DefaultHandler(Instance_OnUnavailable);
		}
		if (!unlockable.IsAvailable()) {
			Instance_OnUnavailable(null, null);
		}
	}

	private void OnDestroy () {
		if (unlockable) {
			unlockable.OnUnavailable -= new DefaultHandler(Instance_OnUnavailable);
		}
	}

	private void Instance_OnUnavailable(object sender, EventArgs e) {
		HUDMgr.Instance.GoBack();
	}
}
