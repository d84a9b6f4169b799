/*
 * Builds the in-game store catalog from the "iap" and "currency_exchanges" data files, and runs
 * real-money purchases, consumption and restores through the billing plugin's callbacks. Start
 * subscribes to the plugin and data events and builds the lists once data is finalized.
 * PurchaseItem, and every restore path, store the item in _iapItemBeingProcessed so that
 * OnPurchaseResult can grant its rewards and record ownership, then clear it. Restores that arrive
 * before save data has loaded are queued by product id and replayed when loading finishes.
 * _curRequestState is polled by callers and by the consume coroutine, which waits while a request
 * is in progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BeatniksIAPMgr : MonoBehaviour 
{
	const string kGooglePlayLicense = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
	const bool _TestInEditor = true;


	/// <summary>
	/// Raised after a successful real-money purchase has been handled, and after a successful
	/// currency exchange.
	/// </summary>
	public event DefaultHandler OnPurchaseCompleted;

	public enum RequestState 
	{
		None,
		RequestInProgress,
		RequestSuccessful,
		Error
	}

	public static BeatniksIAPMgr Instance
	{
		get;
		private set;
	}

	bool _isBillingSupported = true; 
	/// <summary>
	/// True only while SpendConsumablesCoroutine runs. Only then does a consume success grant the
	/// item's rewards.
	/// </summary>
	bool _manuallyRestore = false;
	RequestState _curRequestState = RequestState.None;
	/// <summary>
	/// The single item whose purchase result is pending. It is shared by every purchase and restore
	/// path.
	/// </summary>
	BeatniksIAPItem _iapItemBeingProcessed = null;

	List<BeatniksIAPItem> _inventory = new List<BeatniksIAPItem>();
	List<BeatniksExchangeItem> _exchangeOffers = new List<BeatniksExchangeItem>();

	/// <summary>
	/// Set by RestorePurchases and cleared after the first toast, so one restore shows at most one
	/// toast.
	/// </summary>
	private bool canToastPurchaseRestored;

	/// <summary>
	/// Keyed by product id and rebuilt from scratch on each product list update.
	/// </summary>
	public Dictionary<string, IAPProduct> iapProducts = new Dictionary<string, IAPProduct>();

	void Awake() 
	{
		Instance = this;
	}

	void Start()
	{
		GoogleIABManager.billingSupportedEvent += OnBillingSupported;
		GoogleIABManager.billingNotSupportedEvent += OnBillingNotSupported;
		GoogleIABManager.queryInventorySucceededEvent += OnInventoryQuerySuccess;
		GoogleIABManager.queryInventoryFailedEvent += OnInventoryQueryFailed;
		GoogleIABManager.consumePurchaseSucceededEvent += OnConsumeSucceedEvent;
		GoogleIABManager.consumePurchaseFailedEvent += OnConsumeFailedEvent;
		GoogleIABManager.purchaseSucceededEvent += OnGooglePurchaseSucceededEvent;

		// Billing stays marked unsupported until the plugin raises its supported event.
		_isBillingSupported = false;

		IAP.init(kGooglePlayLicense);

		_curRequestState = RequestState.None;
		DataMgr.Instance.OnDataUpdated += Instance_OnDataUpdated;
		IAP.OnProductListUpdated += IAP_OnProductListUpdated;

		// When data is already finalized the lists are built here; otherwise OnDataUpdated builds
		// them later.
		if (DataMgr.Instance.hasFinalized)
		{
			RefreshDTAInventory();
			RefreshDTACurrencyExchanges();
		}

		SaveData.Instance.OnDataLoaded += SaveData_OnDataLoaded;
		IAP.setRestorationHandler(RestorePurchaseOnStartup);
	}

	private void OnDestroy()
	{
		IAP.OnProductListUpdated -= IAP_OnProductListUpdated;
		GoogleIABManager.billingSupportedEvent -= OnBillingSupported;
		GoogleIABManager.billingNotSupportedEvent -= OnBillingNotSupported;
		GoogleIABManager.queryInventorySucceededEvent -= OnInventoryQuerySuccess;
		GoogleIABManager.queryInventoryFailedEvent -= OnInventoryQueryFailed;
		GoogleIABManager.consumePurchaseSucceededEvent -= OnConsumeSucceedEvent;
		GoogleIABManager.consumePurchaseFailedEvent -= OnConsumeFailedEvent;
		GoogleIABManager.purchaseSucceededEvent -= OnGooglePurchaseSucceededEvent;
		if (DataMgr.Instance)
		{
			DataMgr.Instance.OnDataUpdated -= Instance_OnDataUpdated;
		}
		if (SaveData.Instance)
		{
			SaveData.Instance.OnDataLoaded -= SaveData_OnDataLoaded;
		}

		// Clears the singleton only when it still points at this instance.
		if (BeatniksIAPMgr.Instance == this)
		{
			BeatniksIAPMgr.Instance = null;
		}
	}
	
	/// <summary>
	/// Replays product ids queued while save data was not loaded, allowing consumption for each
	/// one.
	/// </summary>
	private void SaveData_OnDataLoaded(object sender, EventArgs args) 
	{
		foreach (string id in pendingTransactions) 
		{
			RestorePurchaseWithConsumeOption(id, true);
		}
	}
	
	void RestorePurchaseOnStartup (string productId) 
	{
		RestorePurchaseWithConsumeOption(productId, true);
	}

	/// <summary>
	/// Shows the restore toast only for a non-consumable that save data does not yet record as
	/// owned. It then restores without consuming, so GiveStuff(false) grants goods but no currency.
	/// </summary>
	void RestorePurchaseFromHistory(string productId)
	{
		BeatniksIAPItem item = GetIAPItem(productId);
		if (item != null && !item.GetConsumable() && canToastPurchaseRestored && !SaveData.Instance.GetPrivateData().GetLocalData().OwnsIAP(item.GetName()))
		{
			HUDMgr.Instance.CreateToast(TextDataMgr.Instance.GetString("purchase_restored_toast"), ToastType.kOther, null, false);
			canToastPurchaseRestored = false;
		}

		RestorePurchaseWithConsumeOption(productId, false);
	}
	
	/// <summary>
	/// Restores only consumables. Unknown ids are logged, and non-consumables are left alone.
	/// </summary>
	void RestoreConsumablePurchaseFromHistory(string productId) 
	{
		BeatniksIAPItem item = GetIAPItem(productId);
		if (item == null) {
			BeatniksDebugMgr.LogError("Trying to consume invalid IAP product " + productId);
			return;
		}

		if (!item.GetConsumable()) {
			return;
		}

		RestorePurchaseWithConsumeOption(productId, true);
	}
	
	List<string> pendingTransactions = new List<string>();
	
	/// <summary>
	/// Once save data has loaded, a consumable that may be consumed is sent for consumption and the
	/// state stays in progress until a consume event arrives. Any other item goes straight to
	/// OnPurchaseResult, with canConsume passed through as the currency flag. Before loading, the
	/// id is only queued.
	/// </summary>
	void RestorePurchaseWithConsumeOption(string productId, bool canConsume) 
	{
		if (SaveData.Instance.hasLoaded) 
		{
			BeatniksIAPItem item = GetIAPItem(productId);
			if (item == null) 
			{
				BeatniksDebugMgr.LogError("Trying to restore invalid IAP product " + productId);
				return;
			}
			
			_iapItemBeingProcessed = item;
			
			if (item.GetConsumable() && canConsume) 
			{
				_curRequestState = RequestState.RequestInProgress;
				GoogleIAB.consumeProduct(productId);
			}
			else 
			{
				OnPurchaseResult(true, string.Empty, canConsume);
			}
		}
		else 
		{
			// Save the product IDs of our restored transactions so we can respond to the user later when we
			// have settings data loaded
			pendingTransactions.Add(productId);
		}
	}

	/// <summary>
	/// The map is cleared first, so a null list leaves it empty. Null entries are skipped, and a
	/// repeated id keeps the last product.
	/// </summary>
	private void IAP_OnProductListUpdated(List<IAPProduct> obj)
	{
		iapProducts.Clear();

		if (obj == null)
			return;

		foreach (IAPProduct product in obj)
		{
			if (product == null)
				continue;

			iapProducts[product.productId] = product;
		}		
	}

	private void Instance_OnDataUpdated(object sender, EventArgs e)
	{
		RefreshDTAInventory();
		RefreshDTACurrencyExchanges();
	}


	public bool IsBillingSupported()
	{
		return _isBillingSupported;
	}


	/// <summary>
	/// Fails with an error state when billing is unsupported. Otherwise it asks for details on
	/// every catalog product id and marks the request in progress.
	/// </summary>
	public void RequestIAPDetails()
	{
		if (!_isBillingSupported)
		{
			_curRequestState = RequestState.Error;
			BeatniksErrorHandler.ReportError(BeatniksErrorCode.IAP_BillingNotSupported);
			return;
		}

		string[] ids = new string[_inventory.Count];
		string[] googleIds = new string[_inventory.Count];
		for (int i = 0; i<_inventory.Count; i++) 
		{
			BeatniksIAPItem item = _inventory[i];
			ids[i] = item.productID;
			googleIds[i] = item.productID;
		}

		IAP.requestProductData(googleIds, ids, OnIAPDetailsReceived);

		_curRequestState = RequestState.RequestInProgress;
	}

	void OnIAPDetailsReceived(List<IAPProduct> products) {
		if (products == null) {
			_curRequestState = RequestState.Error;
			return;
		}
		
		_curRequestState = RequestState.RequestSuccessful;

		// Clearing all details first makes items missing from this response invalid, which gives
		// them an empty cost string and a cost of 0.
		foreach (BeatniksIAPItem item in _inventory) 
		{
			item.productDetails = null;
		}

		int matched = 0;
		foreach (IAPProduct p in products) 
		{
			foreach (BeatniksIAPItem item in _inventory) {
				// Each product is attached to the first item with the same id, and matched counts
				// those attachments.
				if (p.productId.Equals(item.productID)) 
				{
					matched++;
					item.productDetails = p;
					break;
				}
			}
		}

		// restore our ownership of non-consumables
		foreach (GooglePurchase p in IAP.androidPurchasedItems)
		{
			string productId = p.productId;
			BeatniksIAPItem item = GetIAPItem(productId);
			// Records ownership only for non-consumables, and only after save data has loaded.
			if(item != null && !item.GetConsumable() && SaveData.Instance && SaveData.Instance.hasLoaded) {
				SaveData.Instance.GetPrivateData().GetLocalData().AddOwnedIAP(item.GetName());
			}
		}

		BeatniksDebugMgr.Log("Got back " + products.Count + " product from the server, matched " + matched + " in inventory!");
	}

	public int NumExchangeItems()
	{
		return _exchangeOffers.Count;
	}

	public BeatniksExchangeItem GetExchangeItem(int idx)
	{
		// Returns null for an index out of range.
		if (idx >= 0 && idx < NumExchangeItems()) {
			return _exchangeOffers[idx];
		}
		return null;
	}

	public int NumStoreItems() 
	{
		return _inventory.Count;
	}

	/// <summary>
	/// Linear search by offer name that returns the first match, or null.
	/// </summary>
	public BeatniksExchangeItem GetExchangeItem(string name) 
	{
		for (int i = 0; i < _exchangeOffers.Count; i++) 
		{
			if (_exchangeOffers[i].GetName() == name) 
			{
				return _exchangeOffers[i];
			}
		}

		return null;
	}

	public BeatniksIAPItem GetStoreItem(int idx) 
	{
		if (idx >= 0 && idx < NumStoreItems()) {
			return _inventory[idx];	
		}
		return null;
	}

	public RequestState GetRequestState()
	{
		return _curRequestState;
	}

	public BeatniksIAPItem GetStoreItem(string name) 
	{
		for (int i = 0; i < _inventory.Count; i++) 
		{
			if (_inventory[i].GetName() == name) 
			{
				return _inventory[i];
			}
		}
		
		return null;
	}

	/// <summary>
	/// Rebuilds the real-money list from the "iap" file, one item per node. ConfigureFromDTA must
	/// precede the reward getters, which read the stored array. Granted outfit and furniture names
	/// are added to the static lookup sets, which this refresh does not clear.
	/// </summary>
	void RefreshDTAInventory() 
	{
		_inventory.Clear();

		// Inventory
		if (DataMgr.Instance != null)
		{
			DataArray iapArr = DataMgr.Instance.GetFileArray("iap");
			if (iapArr != null) {
				for (int i = 0; i < iapArr.GetNumNodes(); i++) {
					DataArray arr = iapArr.GetArray(i);
					BeatniksIAPItem item = new BeatniksIAPItem();
					item.productID = arr.GetTaggedString("google_product_id");
					item.ConfigureFromDTA(arr);
					item.iconNum = arr.GetTaggedInt("icon");
					item.productDetails = null;

					HashSet<string> outfits = item.GetOutfitsToAdd();
					foreach (string outfit in outfits)
						outfitsInIAPs.Add(outfit);

					HashSet<string> furniture = item.GetFurnitureToAdd();
					foreach (string furnish in furniture)
						furnitureInIAPs.Add(furnish);

					_inventory.Add(item);
				}
			}
		}
	}

	void RefreshDTACurrencyExchanges() 
	{
		_exchangeOffers.Clear();

		if (DataMgr.Instance != null)
		{
			DataArray arr = DataMgr.Instance.GetFileArray("currency_exchanges");
			if (arr != null) 
			{
				for (int i=0; i<arr.GetNumNodes(); i++) 
				{
					DataArray exchangeArr = arr.GetArray(i);

					BeatniksExchangeItem item = new BeatniksExchangeItem();
					item.ConfigureFromDTA(exchangeArr);
					// Exchange icons default to 1 when the tag is absent.
					item.iconNum = exchangeArr.GetTaggedInt("icon", 1);

					HashSet<string> outfits = item.GetOutfitsToAdd();
					foreach (string outfit in outfits)
						outfitsInIAPs.Add(outfit);

					HashSet<string> furniture = item.GetFurnitureToAdd();
					foreach (string furnish in furniture)
						furnitureInIAPs.Add(furnish);

					_exchangeOffers.Add(item);
				}
			}
		}

		BeatniksDebugMgr.Log("Loaded " + _exchangeOffers.Count + " currency exchange offers");
	}

	/// <summary>
	/// Returns false for a null item or an unaffordable one; for example, a cost of 50 against a
	/// balance of 40 spends nothing. An equal balance is enough. On success it spends the cost,
	/// grants all rewards including currency, records ownership and raises OnPurchaseCompleted.
	/// </summary>
	public bool ExchangeCurrency(BeatniksExchangeItem item) 
	{
		if (item == null) 
		{
			BeatniksErrorHandler.ReportError(BeatniksErrorCode.IAP_CurrencyExchangeInvalid);
			return false;
		}

		int curPremiumCurrency = InventoryMgr.Instance.GetPremiumCurrency();
		if (item.GetPremiumCurrencyCost() > curPremiumCurrency) 
		{
			return false;
		}

		InventoryMgr.Instance.SpendPremiumCurrency(item.GetPremiumCurrencyCost());
		item.GiveStuff(true);

		SaveData.Instance.GetPrivateData().GetLocalData().AddOwnedIAP(item.GetName());

		if (OnPurchaseCompleted != null) 
		{
			OnPurchaseCompleted(this, null);
		}

		var analyticsTable = new Dictionary<string, object>();
		analyticsTable["origin_point"] = SceneMgr.Instance.GetCurrentSceneType();
		analyticsTable["sku"] = item.GetName();
		Analytics.Instance.PostEvent("store_premium_purchase", analyticsTable);
			
		return true;
	}

	/// <summary>
	/// Chooses the consumable or non-consumable purchase call from the item's consumable flag. The
	/// result arrives later through OnNaturalPurchaseResult, which reads _iapItemBeingProcessed.
	/// </summary>
	public void PurchaseItem(BeatniksIAPItem item)
	{
		if (item == null) 
		{
			_curRequestState = RequestState.Error;
			BeatniksErrorHandler.ReportError(BeatniksErrorCode.IAP_InvalidProduct);
			return;
		}

		_iapItemBeingProcessed = item;

		if (item.GetConsumable()) 
		{
			IAP.purchaseConsumableProduct(item.productID, OnNaturalPurchaseResult);
		}
		else 
		{
			IAP.purchaseNonconsumableProduct(item.productID, OnNaturalPurchaseResult);
		}
		
		_curRequestState = RequestState.RequestInProgress;
	}

	/// <summary>
	/// Waits one second and then reports success through the same path as a real purchase.
	/// </summary>
	IEnumerator DoFakePurchase() 
	{
		yield return new WaitForSeconds(1.0f);
		OnNaturalPurchaseResult(true, string.Empty);
	}

	/// <summary>
	/// Waits one second and then reports null details, which sets the Error state.
	/// </summary>
	IEnumerator DoFakeIAPDetails() 
	{
		yield return new WaitForSeconds(1.0f);
		OnIAPDetailsReceived(null);
	}

	void OnNaturalPurchaseResult(bool success, string error) 
	{
		OnPurchaseResult(success, error, true);
	}

	void OnStartupPurchaseResult(bool success, string error) 
	{
		OnPurchaseResult(success, error, true);
	}

	/// <summary>
	/// On success, grants rewards, currency only when useConsumables is true, and records
	/// non-consumable ownership once save data has loaded. On failure, sets Error, reports the
	/// error and posts analytics with item fields when an item is set. Either way, the pending item
	/// is cleared at the end.
	/// </summary>
	void OnPurchaseResult(bool success, string error, bool useConsumables) 
	{
		if (success) 
		{
			_curRequestState = RequestState.RequestSuccessful;
			if (_iapItemBeingProcessed != null) 
			{
				_iapItemBeingProcessed.GiveStuff(useConsumables);

				if (SaveData.Instance && SaveData.Instance.hasLoaded && !_iapItemBeingProcessed.GetConsumable()) {
					SaveData.Instance.GetPrivateData().GetLocalData().AddOwnedIAP(_iapItemBeingProcessed.GetName());
				}
			}

			// Exceptions from analytics or listeners are logged here instead of escaping, so the
			// pending item is still cleared afterwards.
			try {
				if (BeatniksChartboostMgr.Instance) {
					BeatniksChartboostMgr.Instance.IAPCompleted();
				}

				if (_iapItemBeingProcessed != null && _iapItemBeingProcessed.IsValid()) {
					Analytics.Instance.ReportIAP(_iapItemBeingProcessed.GetCost(), _iapItemBeingProcessed.productID);

					var analyticsTable = new Dictionary<string, object>();
					analyticsTable["origin_point"] = SceneMgr.Instance.GetCurrentSceneType();
					analyticsTable["price"] = _iapItemBeingProcessed.GetCost();
					analyticsTable["volume"] = _iapItemBeingProcessed.GetAddAmount();
					analyticsTable["sku"] = _iapItemBeingProcessed.productID;
					Analytics.Instance.PostEvent("store_purchase_successful", analyticsTable);
				}

				if (OnPurchaseCompleted != null) 
				{
					OnPurchaseCompleted(this, null);
				}
			}
			catch (Exception e) {
				Debug.LogException(e);
			}
		}
		else
		{
			_curRequestState = RequestState.Error;
			BeatniksErrorHandler.ReportError(BeatniksErrorCode.IAP_UnableToPurchase, error == null ? string.Empty : error);

			Dictionary<string, object> analyticsTable = new Dictionary<string, object>();
			if (_iapItemBeingProcessed != null) {
				analyticsTable["origin_point"] = SceneMgr.Instance.GetCurrentSceneType();
				analyticsTable["price"] = _iapItemBeingProcessed.GetCost();
				analyticsTable["volume"] = _iapItemBeingProcessed.GetAddAmount();
				analyticsTable["sku"] = _iapItemBeingProcessed.productID;
			}

			Analytics.Instance.PostEvent("store_purchase_failed", analyticsTable);
		}

		_iapItemBeingProcessed = null;
	}

	void OnBillingSupported()
	{
		_isBillingSupported = true;
	}

	void OnBillingNotSupported(string error)
	{
		_isBillingSupported = false;
	}

	/// <summary>
	/// Matches on product id, unlike GetStoreItem, which matches on offer name.
	/// </summary>
	BeatniksIAPItem GetIAPItem(string product) 
	{
		foreach (BeatniksIAPItem item in _inventory) 
		{
			if (item.productID == product) 
			{
				return item;
			}
		}

		return null;
	}


	/// <summary>
	/// Static sets shared by all instances and filled by both refresh methods.
	/// </summary>
	private static HashSet<string> outfitsInIAPs = new HashSet<string>();
	private static HashSet<string> furnitureInIAPs = new HashSet<string>();
	
	public static bool IsOutfitInIAP(string outfit) 
	{
		return BeatniksIAPMgr.outfitsInIAPs.Contains(outfit);
	}
	
	public static bool IsFurnitureInIAP(string furniture) 
	{
		return BeatniksIAPMgr.furnitureInIAPs.Contains(furniture);
	}

	/// <summary>
	/// Turns on the restore toast and re-requests product details. The callback then walks the
	/// purchases the plugin reports.
	/// </summary>
	public void RestorePurchases()
	{
		canToastPurchaseRestored = true;

		string[] ids = new string[_inventory.Count];
		string[] googleIds = new string[_inventory.Count];
		for (int i = 0; i<_inventory.Count; i++) 
		{
			BeatniksIAPItem item = _inventory[i];
			ids[i] = item.productID;
			googleIds[i] = item.productID;
		}

		IAP.requestProductData(googleIds, ids, OnAndroidRestorePurchaseReady);
	}

	/// <summary>
	/// The product list argument is not read. Every purchase in the plugin's purchased list is
	/// restored without consumption.
	/// </summary>
	void OnAndroidRestorePurchaseReady(List<IAPProduct> products)
	{
		foreach (GooglePurchase p in IAP.androidPurchasedItems)
		{
			RestorePurchaseFromHistory(p.productId);
		}
	}
		
	/// <summary>
	/// Every consume success marks the request successful, which lets the coroutine move on.
	/// Rewards are granted only during a manual restore.
	/// </summary>
	void OnConsumeSucceedEvent(GooglePurchase purchase) 
	{
		_curRequestState = RequestState.RequestSuccessful;
		if (!_manuallyRestore) return;

		BeatniksIAPItem item = GetIAPItem(purchase.productId);
		if (item != null) 
		{
			item.GiveStuff(true);
		}
	}

	void OnConsumeFailedEvent(string error) 
	{
		_curRequestState = RequestState.Error;
		BeatniksDebugMgr.LogError(error);
	}

	void OnInventoryQuerySuccess(List<GooglePurchase> products, List<GoogleSkuInfo> skuInfo)
	{
		StartCoroutine(SpendConsumablesCoroutine(products));
	}
	
	void OnInventoryQueryFailed(string error) 
	{
		BeatniksDebugMgr.LogError(error);
	}

	/// <summary>
	/// Consumes purchases one at a time by waiting each frame while a request is in progress. For
	/// example, with purchases A and B, B starts only after A's consume event leaves the
	/// in-progress state. The flag is cleared only after the last request settles.
	/// </summary>
	IEnumerator SpendConsumablesCoroutine(List<GooglePurchase> products) 
	{
		_manuallyRestore = true;
		foreach (GooglePurchase p in products) 
		{
			while (_curRequestState == RequestState.RequestInProgress) 
			{
				yield return new WaitForEndOfFrame();
			}
			RestoreConsumablePurchaseFromHistory(p.productId);
		}

		while (_curRequestState == RequestState.RequestInProgress) 
		{
			yield return new WaitForEndOfFrame();
		}
		_manuallyRestore = false;
	}
	
	/// <summary>
	/// Looks up the purchased item by product id and logs null or unknown purchases. Any exception
	/// is logged and not rethrown.
	/// </summary>
	void OnGooglePurchaseSucceededEvent(GooglePurchase purchase)
	{
		try
		{
			if (purchase == null)
			{
				Debug.LogError("Null purchase??");
				return;
			}

			BeatniksIAPItem item = GetIAPItem(purchase.productId);
			if (item == null)
			{
				Debug.LogError("Unknown Android IAP: " + purchase.productId);
				return;
			}

			GoogleSkuInfo skuInfo = item.productDetails.googleSkuInfo;
		}
		catch (Exception e)
		{
			Debug.LogError("Error with LeanPlum purchase tracking");
			Debug.LogException(e);
		}
	}
}
