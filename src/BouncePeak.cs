/*
 * Plays an intro or outro animation once whenever the multiplier crosses the peak-state threshold.
 */
using UnityEngine;

public class BouncePeak : MonoBehaviour {

	public Animator animator;
	public string introAnim, outroAnim;

	bool peak;

	void Start() {
		// Starts on the outro's final frame, matching peak's initial false.
		animator.Play(outroAnim, 0, 1f);
	}
	void Update() {
		bool newPeak = BounceMgr.Instance.Multiplier() >= BounceMgr.Instance.GetMultiplierForPeakState();

		if (newPeak != peak) {
			peak = newPeak;
			if (peak) {
				animator.Play(introAnim);
			} else {
				animator.Play(outroAnim);
			}
		}
	}
}
