/*
 * A fly-up that targets the HUD's XP target, points itself along its path, and when rewarded adds
 * its denomination as XP and destroys itself.
 */
using System.Collections;
using UniExtensions;
using UnityEngine;

public class XPFlyUp : FlyUp
{
	public AudioClip[] spawnClips;

	public XPFlyUp()
	{
	}

	public override IEnumerator Start()
	{
		endPos = HUDMgr.Instance.xpTarget.transform.position;
		yield return StartCoroutine(base.Start());
	}

	public override void Reward()
	{
		XPMgr.Instance.AddXPToCurrentBeatnik(denomination, false);
		rewarded = true;
		Destroy(gameObject);
	}

	public override void FlyingUp()
	{
		var num = Mathf.Acos((endPos - startPos).normalized.x);
		// Acos of the direction's x gives 0 to 180 degrees; subtracting 90 leaves straight up (x =
		// 0) unrotated.
		transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, num * 180f / 3.14159274f - 90f));
	}
}
