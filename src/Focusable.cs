/*
 * Holds a focus layer and an active flag. When alwaysCheckForOverride is set, it reports inactive
 * while the top focusable is on a higher layer, so layer 1 is inactive under a top focusable at
 * layer 2.
 */
using UnityEngine;

public class Focusable : MonoBehaviour {
	public int layer;
	public bool myActive = false;
	public bool disableCameraNavigator = false;
	public bool alwaysCheckForOverride = false;

	public void SetActive(bool b) {
		myActive = b;
	}
	
	public bool GetActive() {
		if (alwaysCheckForOverride && FocusMgr.Instance.GetTopFocusable() && FocusMgr.Instance.GetTopFocusable().layer > layer) {
			return false;
		}
		return myActive;
	}
	
	void OnDestroy() {
		if (FocusMgr.Instance) {
			FocusMgr.Instance.UnregisterFocusable(this);
		}
	}
}
