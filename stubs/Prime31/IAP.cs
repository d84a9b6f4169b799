// Stand-in for Prime31's IAP combo (IAP, IAPProduct) over the Google IAB stand-in, with the members this game's copy adds (OnProductListUpdated, setRestorationHandler, androidPurchasedItems, IAPProduct.googleSkuInfo).
using System;
using System.Collections.Generic;
using System.Linq;

public class IAPProduct {
	public string productId;
	public string price;
	public GoogleSkuInfo googleSkuInfo;
}

public static class IAP {
	static Action<string> restorationHandler;

	public static event Action<List<IAPProduct>> OnProductListUpdated;

	public static IEnumerable<GooglePurchase> androidPurchasedItems { get { return GoogleIAB.owned.ToList(); } }

	// Billing starts; then each purchase the account still holds goes to the restoration handler.
	public static void init(string androidPublicKey) {
		PluginCallbacks.Later(() => {
			GoogleIAB.initialized = true;
			GoogleIABManager.BillingSupported();
			foreach (GooglePurchase p in GoogleIAB.owned.ToList()) restorationHandler?.Invoke(p.productId);
		});
	}

	public static void setRestorationHandler(Action<string> handler) { restorationHandler = handler; }

	// Every asked id is listed, at the stand-in store's one price; the inventory query that goes with it reports the held purchases.
	public static void requestProductData(string[] iosProductIdentifiers, string[] androidSkus, Action<List<IAPProduct>> completionHandler) {
		PluginCallbacks.Later(() => {
			if (!GoogleIAB.initialized) { completionHandler?.Invoke(null); return; }
			List<GoogleSkuInfo> skus = (androidSkus ?? new string[0]).Distinct().Select(GoogleIAB.Sku).ToList();
			GoogleIABManager.QueryInventorySucceeded(GoogleIAB.owned.ToList(), skus);
			List<IAPProduct> products = skus.Select(s => new IAPProduct { productId = s.productId, price = s.price, googleSkuInfo = s }).ToList();
			completionHandler?.Invoke(products);
			OnProductListUpdated?.Invoke(products);
		});
	}

	public static void purchaseConsumableProduct(string productId, Action<bool, string> completion) { Purchase(productId, false, completion); }
	public static void purchaseNonconsumableProduct(string productId, Action<bool, string> completion) { Purchase(productId, true, completion); }

	// A consumable is consumed by the combo itself, so the account does not keep it.
	static void Purchase(string productId, bool keep, Action<bool, string> completion) {
		PluginCallbacks.Later(() => {
			string error = GoogleIAB.Purchase(productId, keep, out GooglePurchase purchase);
			if (error != null) { completion?.Invoke(false, error); return; }
			GoogleIABManager.PurchaseSucceeded(purchase);
			completion?.Invoke(true, string.Empty);
		});
	}
}
