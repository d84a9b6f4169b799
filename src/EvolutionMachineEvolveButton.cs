/*
 * Confirmed taps play a click and call the machine's ReadyToEvolveHit; touch start and cancel do
 * nothing.
 */
using UnityEngine;

public class EvolutionMachineEvolveButton : Touchable {
	public EvolutionMachine machine;
	
	// Use this for initialization
	public override void Start () {
		base.Start();
	}
	
	protected override void OnTouchStart ()
	{
	}
	
	protected override void OnTouchCancel ()
	{
	}

	protected override void OnTouchConfirm ()
	{
		HUDMgr.Instance.PlayClickOn();
		machine.ReadyToEvolveHit();
	}
}
