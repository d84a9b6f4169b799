/*
 * Launch button on each row: a confirmed tap asks the machine to launch from this row, plays the
 * beep and shows the click effect, which stays until ClearClickEffect.
 */
using UnityEngine;

public class EvolutionMachineRowButton : Touchable {
	[HideInInspector]
	public EvolutionMachineRow row;
	public GameObject clickedEffect;
	public AudioSource evolutionBeep;
	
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
		row.machine.RowDeployed(row);
		clickedEffect.SetActive(true);
		evolutionBeep.Play();
	}

	public void ClearClickEffect()
	{
		clickedEffect.SetActive(false);
	}
}
