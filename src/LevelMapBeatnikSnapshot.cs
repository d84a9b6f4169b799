/*
 * Shows a frozen copy of the current character in a level-map snapshot: the copy is parented here,
 * turned 180 degrees about Y, muted and held at one frame.
 */
using UnityEngine;

public class LevelMapBeatnikSnapshot : MonoBehaviour
{
	public BeatnikParts part;
	public string animName = string.Empty;
	[Range(0, 1)]
	public float animNormalizedFrame;
	public bool naked = true;

	void Start()
	{
		if (!BeatnikMgr.Instance)
			return;

		if (part == BeatnikParts.kNumBodyParts)
			part = BeatnikParts.kNone;

		Beatnik b = BeatnikMgr.Instance.currentBeatnik.GetFromSnapshot(part, naked);

		if (!b)
			return;

		b.transform.parent = this.transform;
		b.transform.localPosition = Vector3.zero;
		b.transform.localRotation = Quaternion.AngleAxis(180, Vector3.up);
		b.transform.localScale = Vector3.one;

		b.GetComponent<BeatnikConversation>().isAbleToSpeak = false;

		Destroy(b.GetComponent<BeatnikAnimationController>());
		// With the controller destroyed and speed 0, the Play below leaves a single still pose.
		b.GetComponent<Animator>().speed = 0;
		b.audio.enabled = false;

		if(animName != string.Empty)
			b.GetComponent<Animator>().Play(animName, 0, animNormalizedFrame);
	}

}
