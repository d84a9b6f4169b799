/*
 * Each frame, a valid back action on this object sends the HUD back, unless no beatnik is current
 * or it is speaking.
 */
using UnityEngine;

public class BackButton : MonoBehaviour {
	private void Update () {
        if (!BeatnikMgr.Instance.currentBeatnik) {
            return;
        }
        if (!BeatnikMgr.Instance.currentBeatnik.conversation.IsSpeaking()) {
            if (Utl.DidPerformValidBackAction(gameObject)) {
                HUDMgr.Instance.GoBack();
            }
        }
	}
}
