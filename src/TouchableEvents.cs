/*
 * Re-exposes the touch and poke callbacks of its Pettable base as public events. Each event is
 * raised with null arguments after the base handling runs, and pet start and end are ignored.
 */
using UnityEngine;

public class TouchableEvents : Pettable {
	
	public event DefaultHandler Poked;

	public event DefaultHandler OnTouchStartEvent;
	public event DefaultHandler OnTouchCancelEvent;
	public event DefaultHandler OnTouchConfirmEvent;
	
	protected override void OnPoked () {
		if (Poked != null) Poked(this, null);
	}
	
	protected override void OnPetStart () {
	}
	
	protected override void OnPetEnd () {
	}
	
	protected override void OnTouchStart() {
		base.OnTouchStart();
		
		if (OnTouchStartEvent != null) {
			OnTouchStartEvent(this, null);
		}
	}	

	protected override void OnTouchCancel() {
		base.OnTouchCancel();

		if (OnTouchCancelEvent != null) {
			OnTouchCancelEvent(this, null);
		}
	}
	
	protected override void OnTouchConfirm() {
		base.OnTouchConfirm();
		
		if (OnTouchConfirmEvent != null) {
			OnTouchConfirmEvent(this, null);
		}
	}
}
