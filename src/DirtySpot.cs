/*
 * A scrubbable dirt spot whose animation is frozen and set by hand. While it is petted, dirtHP
 * drops from 1 at cleanRate per second and the frame shows 1 - dirtHP, so half a second of
 * scrubbing shows the midpoint. At zero it reports once to the active apartment, then hides as
 * soon as petting ends.
 */
using UnityEngine;

public class DirtySpot : Pettable {
	public Animator animator;
	public string animName;
	public Animator scrubbingAnimator;
	public string scrubbingAnimName, notScrubbingAnimName;
	float dirtHP = 1;
	float cleanRate = 1;
	bool hasBeenCleaned;
	public AudioClip[] cleansounds;

	public override void Start () {
		animator.speed = 0;
		animator.Play(animName);
		if (scrubbingAnimator) {
			scrubbingAnimator.Play(notScrubbingAnimName);
		}
		base.Start();
	}

	public void SetAnimator (Animator a) {
		scrubbingAnimator = a;
		if (scrubbingAnimator) {
			scrubbingAnimator.Play(notScrubbingAnimName);
		}
	}
	
	public override void Update () {
		base.Update();
		if (IsPetting()) {
			dirtHP -= Time.deltaTime*cleanRate;
			animator.Play(animName, 0, 1-dirtHP);
		}
		if (dirtHP <= 0) {
			if (!hasBeenCleaned) {
				Apartment.activeApartment.SpotCleaned(this);
				scrubbingAnimator.Play(notScrubbingAnimName);
				hasBeenCleaned = true;
			}
			if (IsPetting()==false) {
				gameObject.SetActive(false);
			}
		}
	} // void Update()

	public void ResetSpot () {
		dirtHP = 1;
		hasBeenCleaned = false;
	}

	protected override void OnPoked () {}

	protected override void OnPetStart () {
		scrubbingAnimator.Play(scrubbingAnimName);
		audio.PlayOneShot(Utl.PickOne(cleansounds));
	}
	protected override void OnPetEnd () {
		scrubbingAnimator.Play(notScrubbingAnimName);
		audio.Stop();
	}
}
