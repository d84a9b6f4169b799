using System;
using UnityEngine;

/// <summary>
/// The store screen: one tab per offer, the "iap" items (real money) first, then the
/// "currency_exchanges" offers (premium currency for beatnickels), in data order as BeatniksIAPMgr
/// loads them. A tab shows its offer and Buy goes through BeatniksIAPMgr.
/// </summary>
public class IAPStoreUI : MonoBehaviour
{
	public UILabel titleLabel;
	public UILabel amountLabel;
	public UILabel costLabel;
	public UILabel saleLabel;
	public UITexture icon;

	private int tabIndex;
	private Focusable focusable;
	private bool open;
	private BeatniksIAPMgr.RequestState lastRequestState;

	public void OpenIAPStoreAtTabIndex(int tab)
	{
		if (!open)
		{
			open = true;
			gameObject.SetActive(true);
			focusable = gameObject.GetOrAddComponent<Focusable>();
			FocusMgr.Instance.RegisterFocusable(focusable);
			HUDMgr.Instance.toastRoot.AddBlocker(gameObject);
			BeatniksIAPMgr.Instance.OnPurchaseCompleted += Instance_OnPurchaseCompleted;
			// Prices come from the billing service.
			if (BeatniksIAPMgr.Instance.IsBillingSupported())
				BeatniksIAPMgr.Instance.RequestIAPDetails();
		}
		ShowTab(tab);
	}

	public void Close()
	{
		if (!open)
			return;
		open = false;
		HUDMgr.Instance.PlayClickOff();
		BeatniksIAPMgr.Instance.OnPurchaseCompleted -= Instance_OnPurchaseCompleted;
		FocusMgr.Instance.UnregisterFocusable(focusable);
		HUDMgr.Instance.toastRoot.RemoveBlocker(gameObject);
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Prices arrive from the billing service after the store opens.
	/// </summary>
	void Update()
	{
		BeatniksIAPMgr.RequestState state = BeatniksIAPMgr.Instance.GetRequestState();
		if (state != lastRequestState)
		{
			lastRequestState = state;
			ShowTab(tabIndex);
		}
	}

	public int GetNumTabs()
	{
		return BeatniksIAPMgr.Instance.NumStoreItems() + BeatniksIAPMgr.Instance.NumExchangeItems();
	}

	public int GetTabIndex()
	{
		return tabIndex;
	}

	public BeatniksStoreItem GetTabItem(int tab)
	{
		int numIAP = BeatniksIAPMgr.Instance.NumStoreItems();
		if (tab < numIAP)
			return BeatniksIAPMgr.Instance.GetStoreItem(tab);
		return BeatniksIAPMgr.Instance.GetExchangeItem(tab - numIAP);
	}

	public void NextTab()
	{
		HUDMgr.Instance.PlayClickOn();
		ShowTab(tabIndex + 1 < GetNumTabs() ? tabIndex + 1 : 0);
	}

	public void PreviousTab()
	{
		HUDMgr.Instance.PlayClickOn();
		ShowTab(tabIndex > 0 ? tabIndex - 1 : GetNumTabs() - 1);
	}

	/// <summary>
	/// A real-money offer waits for the billing answer; an exchange the player cannot afford moves
	/// to the first offer that sells premium currency.
	/// </summary>
	public void BuyPressed()
	{
		HUDMgr.Instance.PlayClickOn();
		BeatniksStoreItem item = GetTabItem(tabIndex);
		if (item == null || BeatniksIAPMgr.Instance.GetRequestState() == BeatniksIAPMgr.RequestState.RequestInProgress)
			return;

		if (item.GetCostsRealMoney())
		{
			BeatniksIAPMgr.Instance.PurchaseItem((BeatniksIAPItem)item);
		}
		else if (!BeatniksIAPMgr.Instance.ExchangeCurrency((BeatniksExchangeItem)item))
		{
			for (int i = 0; i < BeatniksIAPMgr.Instance.NumStoreItems(); i++)
			{
				if (BeatniksIAPMgr.Instance.GetStoreItem(i).GetPremiumCurrencyToAdd() > 0)
				{
					ShowTab(i);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Out-of-range indexes from data or links are clamped to the offers there are.
	/// </summary>
	private void ShowTab(int tab)
	{
		tabIndex = Mathf.Clamp(tab, 0, Mathf.Max(GetNumTabs() - 1, 0));
		BeatniksStoreItem item = GetTabItem(tabIndex);
		if (item == null)
			return;

		SetText(titleLabel, TextDataMgr.Instance.GetString(item.GetTitleToken()));
		SetText(amountLabel, item.GetAddString());
		SetText(costLabel, item.GetCostString());
		string sale = item.GetSaleText();
		SetText(saleLabel, sale ?? string.Empty);
		if (saleLabel)
			saleLabel.gameObject.SetActive(sale != null);
		if (icon)
			icon.mainTexture = item.GetIcon();
	}

	private void SetText(UILabel label, string text)
	{
		if (label)
			label.text = text;
	}

	/// <summary>
	/// Prices and ownership may have changed.
	/// </summary>
	private void Instance_OnPurchaseCompleted(object sender, EventArgs e)
	{
		ShowTab(tabIndex);
	}
}
