/// <summary>
/// The two currencies: beatnickels (normal) and beatbux (premium).
/// </summary>
public enum CurrencyType
{
	kNormal = 0,
	kPremium = 1,
}
