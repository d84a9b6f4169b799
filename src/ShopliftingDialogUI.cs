/*
 * Holds editor-assigned labels and currency sprites, with no behaviour of its own.
 */
using UnityEngine;

public class ShopliftingDialogUI : MonoBehaviour
{
	public UILabel firstLabel;

	public UILabel secondLabel;

	public GameObject currencySprite;

	public GameObject premiumCurrencySprite;
}
