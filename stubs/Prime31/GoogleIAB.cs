// Stand-in for Prime31's Google In-App Billing plugin (GoogleIAB, GoogleIABManager, GooglePurchase, GoogleSkuInfo): a store that answers unpaid; only a test's own call (GoogleIAB.TestCompletePurchase) makes a purchase succeed.
using System;
using System.Collections.Generic;
using System.Linq;

public class GooglePurchase {
	public string productId;
	public string orderId;
}

public class GoogleSkuInfo {
	public string productId;
	public string price;
}

public static class GoogleIABManager {
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;

	internal static void BillingSupported() { billingSupportedEvent?.Invoke(); }
	internal static void QueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) { queryInventorySucceededEvent?.Invoke(purchases, skus); }
	internal static void ConsumePurchaseSucceeded(GooglePurchase purchase) { consumePurchaseSucceededEvent?.Invoke(purchase); }
	internal static void ConsumePurchaseFailed(string error) { consumePurchaseFailedEvent?.Invoke(error); }
	internal static void PurchaseSucceeded(GooglePurchase purchase) { purchaseSucceededEvent?.Invoke(purchase); }
}

public static class GoogleIAB {
	internal const string price = "0.99";
	internal static bool initialized;
	// Purchases the store holds for this account: non-consumables, and consumables not yet consumed.
	internal static readonly List<GooglePurchase> owned = new List<GooglePurchase>();
	static readonly List<string> paid = new List<string>();

	public static void consumeProduct(string productId) {
		PluginCallbacks.Later(() => {
			GooglePurchase p = owned.FirstOrDefault(o => o.productId == productId);
			if (p == null) { GoogleIABManager.ConsumePurchaseFailed("Item not owned: " + productId); return; }
			owned.Remove(p);
			GoogleIABManager.ConsumePurchaseSucceeded(p);
		});
	}

	// Test hook: the player pays for the next purchase of productId, whether asked earlier in this frame or later.
	public static void TestCompletePurchase(string productId) { paid.Add(productId); }

	// Test hook: back to a fresh account (billing not started, nothing owned or paid).
	public static void TestReset() { initialized = false; owned.Clear(); paid.Clear(); }

	// The store's answer to a purchase: an error text, or null and the purchase made.
	internal static string Purchase(string productId, bool keep, out GooglePurchase purchase) {
		purchase = null;
		if (!initialized) return "Billing is not initialized";
		if (owned.Any(o => o.productId == productId)) return "Item already owned: " + productId;
		if (!paid.Remove(productId)) return "Purchase not paid: " + productId;
		purchase = new GooglePurchase { productId = productId, orderId = "GPA." + Guid.NewGuid().ToString("N") };
		if (keep) owned.Add(purchase);
		return null;
	}

	internal static GoogleSkuInfo Sku(string productId) { return new GoogleSkuInfo { productId = productId, price = price }; }
}
