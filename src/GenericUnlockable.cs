/*
 * Switches an object's parts on or off according to one Unlockable, or to every member of a group,
 * optionally also requiring that the unlock was witnessed. Every availability or witness event
 * calls Refresh, which recomputes the whole condition. It then enables or disables the game
 * object, its children, and the listed components, colliders and animators together.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Unlockable))]
public class GenericUnlockable : MonoBehaviour {

	public MonoBehaviour[] components;
	public Collider[] colliders = new Collider[0];
	public Animator[] animators = new Animator[0];
	public bool lockEntireGameObject = true;
	public bool lockChildren;
	public Unlockable unlockable;
	
	public bool useUnlockableGroup;
	public Unlockable[] unlockableGroup;
	
	public bool useWitnessedState;

	/// <summary>
	/// Each child's activeSelf, captured before children are locked, so unlocking restores the
	/// earlier mix instead of activating every child.
	/// </summary>
	private List<bool> childStates;
	/// <summary>
	/// True while children are forced off; it stops repeated locks from overwriting childStates
	/// with the all-off states they produced.
	/// </summary>
	private bool childrenLocked;

	private void Start () {
		childStates = new List<bool>();
		if (lockChildren) {
			for (int i = 0 ; i < transform.childCount ; i++) {
				childStates.Add(transform.GetChild(i).gameObject.activeSelf);
			}
		}

		if (!unlockable) { unlockable = GetComponent<Unlockable>(); }
		// Applied once before subscribing so the initial state is right without waiting for an
		// event.
		Refresh();
		if (useUnlockableGroup) {
			for (int i = 0 ; i < unlockableGroup.Length ; i++) {
				unlockableGroup[i].OnAvailable += new DefaultHandler(u_OnAvailable);
				unlockableGroup[i].OnUnavailable += new DefaultHandler(u_OnUnavailable);
				unlockableGroup[i].OnWitnessedUnlock += new DefaultHandler(u_OnWitnessedUnlock);
			}
		}
		else {
			unlockable.OnAvailable += new DefaultHandler(u_OnAvailable);
			unlockable.OnUnavailable += new DefaultHandler(u_OnUnavailable);
			unlockable.OnWitnessedUnlock += new DefaultHandler(u_OnWitnessedUnlock);
		}
	}

	private void u_OnWitnessedUnlock (object sender, EventArgs e) {
		Refresh();
	}

	private void OnDestroy () {
		if (useUnlockableGroup) {
			for (int i = 0 ; i < unlockableGroup.Length ; i++) {
				if (!unlockableGroup[i]) { continue; }
				unlockableGroup[i].OnAvailable -= new DefaultHandler(u_OnAvailable);
				unlockableGroup[i].OnUnavailable -= new DefaultHandler(u_OnUnavailable);
				unlockableGroup[i].OnWitnessedUnlock -= new DefaultHandler(u_OnWitnessedUnlock);
			}
		}
		else if (unlockable) {
			unlockable.OnAvailable -= new DefaultHandler(u_OnAvailable);
			unlockable.OnUnavailable -= new DefaultHandler(u_OnUnavailable);
			unlockable.OnWitnessedUnlock -= new DefaultHandler(u_OnWitnessedUnlock);
		}
	}

	private void u_OnUnavailable(object sender, EventArgs e) {
		Refresh();
	}

	private void u_OnAvailable(object sender, EventArgs e) {
		Refresh();
	}

	private void UnlockComs() {
		SetComState(true);
	}

	private void LockComs() {
		SetComState(false);
	}

	private void SetComState(bool b) {
		if (lockEntireGameObject) {
			gameObject.SetActive(b);
		}
		
		if (lockChildren) {
			if (!b) {
				// Example: children A active and B inactive; the first lock stores [true, false]
				// and turns both off, a second lock keeps that list, and unlocking sets A on and B
				// off again.
				if (!childrenLocked) { childStates.Clear(); }
				for (int i = 0 ; i < transform.childCount ; i++) {
					if (!childrenLocked) { childStates.Add(transform.GetChild(i).gameObject.activeSelf); }
					transform.GetChild(i).gameObject.SetActive(false);
				}
				childrenLocked = true;
			}
			else {
				for (int i = 0 ; i < transform.childCount ; i++) {
					transform.GetChild(i).gameObject.SetActive(childStates[i]);
				}
				childrenLocked = false;
			}
		}
		for (int i = 0 ; i < components.Length ; i++) {
			components[i].enabled = b;
		}
		for (int i = 0 ; i < colliders.Length ; i++) {
			colliders[i].enabled = b;
		}
		for (int i = 0 ; i < animators.Length ; i++) {
			animators[i].enabled = b;
		}
	}

	private bool IsActive() {
		if (useUnlockableGroup) {
			for (int i = 0 ; i < unlockableGroup.Length ; i++) {
				// Every member must pass; an empty group yields true.
				bool unlockableActive = unlockableGroup[i].IsAvailable() && (!useWitnessedState || unlockableGroup[i].HasUnlockBeenWitnessed());
				if (!unlockableActive) { return false; }
			}
			return true;
		}
		// With useWitnessedState false the witness check is skipped and availability alone
		// decides.
		return unlockable.IsAvailable() && (!useWitnessedState || unlockable.HasUnlockBeenWitnessed());
	}

	private void Refresh () {
		if (IsActive()) {
			UnlockComs();
		}
		else {
			LockComs();
		}
	}


}
