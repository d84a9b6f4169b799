using System.Collections;
using UnityEngine;

/// <summary>
/// A beatnickel or beatbuck pickup from CurrencySpawner: flies to the HUD's currency counter and
/// credits its denomination there.
/// </summary>
public class CurrencyFlyUp : FlyUp
{
	public bool premium;

	public override IEnumerator Start()
	{
		endPos = HUDMgr.Instance.currencyTarget.transform.position;
		yield return StartCoroutine(base.Start());
	}

	public override void Reward()
	{
		// The spawner has already applied the currency multiplier to the denomination.
		if (premium)
		{
			InventoryMgr.Instance.AddPremiumCurrency(denomination);
		}
		else
		{
			InventoryMgr.Instance.AddCurrency(denomination, false);
		}
		rewarded = true;
		Destroy(gameObject);
	}
}
