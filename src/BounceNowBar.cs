/*
 * Each frame, scrubs an animation by how soon the next platform's time arrives, holding the last
 * frame when none remains.
 */
using UnityEngine;

public class BounceNowBar : MonoBehaviour {

	public Animator animator;
	public string animName;

	void Update() {
		BouncePlatformData platform = BouncePlayer.Instance.NextPlatform();
		if (platform != null) {
			float time = platform.mTime - MasterMusicPlayer.Instance.GetSongTime();
			// Scaling by 2.5 spreads the animation over the last 0.4 seconds: 0.2 seconds ahead
			// gives frame 0.5.
			time *= 2.5f;
			animator.Play(animName, 0, Mathf.Clamp01(1f-time));
		} else {
			animator.Play(animName, 0, 1f);
		}
	}
}
