/*
 * Label and icon for a currency reward: writes the amount into a localized string and shows only
 * the icon matching the currency type.
 */
using UnityEngine;

public class LevelUpUICurrencyReward : LevelUpUIReward
{
	public GameObject currencyIcon;
	public GameObject premiumCurrencyIcon;
	public UILabel countLabel;
	public string countToken = "level_up_ui_currency";

	public void Configure(CurrencyType currencyType, int count)
	{
		countLabel.text = TextDataMgr.Instance.GetString(countToken).Replace("%0", count.ToString());
		
		currencyIcon.SetActive(currencyType == CurrencyType.kNormal);
		premiumCurrencyIcon.SetActive(currencyType == CurrencyType.kPremium);
	}
}
