/*
 * Pays out a beatnickel amount when not on cooldown, then starts a cooldown timer saved under this
 * object's name plus "_timer", so objects sharing a name share a cooldown. Active food buffs can
 * replace the cooldown length and multiply the payout.
 */
using UnityEngine;

//! Quick and dirty class for updating city rewards
public class CityReward : MonoBehaviour
{
	public float cooldownTime;
	public int defaultBeatnickelAmount;
	public bool useBuffCooldown = true;
	private const string bnPokeBuff = "city_poke_bn_amount_food_buff";
	private const string cityCooldownBuff = "city_cooldown_food_buff";
	public void StartCooldown()
	{
		if( useBuffCooldown && SaveData.Instance.GetPrivateData().GetLocalData().GetBuffTime(CityReward.cityCooldownBuff) > 0 )
		{
			// The buff value is cast to int before the multiplication by 60, so a buff of 2.5
			// gives 120, not 150.
			SaveData.Instance.GetPrivateData().GetLocalData().SetCountdownTimer(name + "_timer", (int)SaveData.Instance.GetPrivateData().GetLocalData().GetBuffVal(CityReward.cityCooldownBuff, 1) * 60);
			BeatniksDebugMgr.Log((int)SaveData.Instance.GetPrivateData().GetLocalData().GetBuffVal(CityReward.cityCooldownBuff, 1) * 60);
		}
		else
		{
			SaveData.Instance.GetPrivateData().GetLocalData().SetCountdownTimer(name + "_timer", cooldownTime * 60);
		}
	}
	
	public bool IsCoolingDown()
	{
		// in case we're not loading a save or something
		if( !SaveData.Instance )
		{
			return false;
		}
		
		return !SaveData.Instance.GetPrivateData().GetLocalData().HasTimerFinished(name + "_timer");
	}
	
	public int GetNumberBeatnickels()
	{
		if( IsCoolingDown() )
		{
			// You're still cooling down?
			// No gold for you.
			return 0;
		}
		// Asking for the amount starts the cooldown, so a second call right away returns 0.
		StartCooldown();
		
		if(SaveData.Instance.GetPrivateData().GetLocalData().GetBuffTime(CityReward.bnPokeBuff) > 0 ){
			// The multiplier is truncated too, so an amount of 10 with a buff of 3.7 gives 30.
			return defaultBeatnickelAmount * (int)SaveData.Instance.GetPrivateData().GetLocalData().GetBuffVal(CityReward.bnPokeBuff, 1);
		}
		else{
			return defaultBeatnickelAmount;
		}
	}
	
	public int GetCurrentCurrencyMultiplier()
	{
		int multiplier =InventoryMgr.Instance.GetCurrencyMultiplier();
		return multiplier;
	}
}
