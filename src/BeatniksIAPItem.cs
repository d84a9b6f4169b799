/*
 * Models store offers defined by tagged data-file arrays. A shared base class reads an offer's
 * name, icon, rewards, consumable flag and sale text, and two subclasses price the offer either in
 * premium currency or in real money through store product details. ConfigureFromDTA must run
 * before any getter, because every getter reads the stored array. GiveStuff applies the tagged
 * rewards to inventory and save data, and pays out currency only when its flag asks for it.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class BeatniksStoreItem
{
	/// <summary>
	/// Tagged array for this offer. GetName reads node 0 as the offer's name, and the other getters
	/// look up child arrays by tag.
	/// </summary>
	protected DataArray arr;

	public virtual void ConfigureFromDTA(DataArray arr) 
	{
		this.arr = arr;
	}

	public abstract string GetTitleToken();
	public abstract string GetCostString();
	public abstract string GetAddString();
	public abstract int GetAddAmount();
	public abstract bool GetCostsRealMoney();

	public string GetName()
	{
		return arr.GetString(0);
	}

	/// <summary>
	/// An offer counts as consumable by default only when it grants no furniture, outfits or bools,
	/// so a pure currency pack gives true. An offer that grants one outfit gives false. An explicit
	/// "consumable" tag overrides either default.
	/// </summary>
	public virtual bool GetConsumable() 
	{
		bool defaultConsumable = (GetFurnitureToAdd().Count == 0) && (GetOutfitsToAdd().Count == 0) && (GetBoolsToSet().Count == 0);
		return arr.GetTaggedBool("consumable", defaultConsumable);
	}

	public Texture2D GetIcon()
	{
		string iconPath = arr.GetTaggedString("icon", string.Empty);
		return OTAAssetMgr.Instance.GetAsset<Texture2D>("accessories", iconPath);
	}

	public int GetCurrencyToAdd()
	{
		return arr.GetTaggedInt("gives_regular_currency", 0);
	}

	public int GetPremiumCurrencyToAdd()
	{
		return arr.GetTaggedInt("gives_premium_currency", 0);
	}

	/// <summary>
	/// Collects the values of the "gives_outfits" array, starting at node 1 and skipping node 0. A
	/// missing tag or duplicate names give a smaller set rather than an error.
	/// </summary>
	public HashSet<string> GetOutfitsToAdd()
	{
		HashSet<string> set = new HashSet<string>();
		DataArray outfits = arr.GetArrayWithTag("gives_outfits");
		if (outfits != null) {
			for (int i = 1; i < outfits.GetNumNodes(); i++) {
				set.Add(outfits.GetString(i));
			}
		}
		return set;
	}

	public HashSet<string> GetFurnitureToAdd()
	{
		HashSet<string> set = new HashSet<string>();
		DataArray furniture = arr.GetArrayWithTag("gives_furniture");
		if (furniture != null) {
			for (int i = 1; i < furniture.GetNumNodes(); i++) {
				set.Add(furniture.GetString(i));
			}
		}
		return set;
	}

	public HashSet<string> GetBoolsToSet()
	{
		HashSet<string> set = new HashSet<string>();
		DataArray bools = arr.GetArrayWithTag("gives_bools");
		if (bools != null) {
			for (int i = 1; i < bools.GetNumNodes(); i++) {
				set.Add(bools.GetString(i));
			}
		}
		return set;
	}

	/// <summary>
	/// Currency is added only when giveConsumables is true and the amount is positive. Outfits,
	/// furniture and bools are granted on every call whatever the flag.
	/// </summary>
	public void GiveStuff(bool giveConsumables)
	{
		if (giveConsumables) {
			int currencyToAdd = GetCurrencyToAdd();
			if (currencyToAdd > 0) 
			{
				InventoryMgr.Instance.AddCurrency(currencyToAdd, false);
			}
			
			int premiumCurrencyToAdd = GetPremiumCurrencyToAdd();
			if (premiumCurrencyToAdd > 0) 
			{
				InventoryMgr.Instance.AddPremiumCurrency(premiumCurrencyToAdd);
			}
		}

		foreach (string outfit in GetOutfitsToAdd()) 
		{
			InventoryMgr.Instance.AddOutfit(outfit);

			// Beyond unlocking the outfit itself, each of its pieces is acquired as an accessory,
			// with the piece slot mapped to its accessory tag.
			Outfit outfitObj = Outfit.GetOutfit(outfit);
			if( outfitObj != null ) 
			{
				Dictionary<BeatnikAccessories, string> pieces = outfitObj.GetPieces();
				foreach( var piecePair in pieces ) 
				{
					InventoryMgr.Instance.AcquireAccessory(BeatnikDataMgr.Instance.accessoryTags[piecePair.Key], piecePair.Value);
				}
			}
		}

		foreach (string furniture in GetFurnitureToAdd()) 
		{
			InventoryMgr.Instance.AcquireFurniture(Furniture.GetFurnitureType(furniture), furniture);
		}

		foreach (string b in GetBoolsToSet())
		{
			// Each listed name is set to true in the local save data.
			SaveData.Instance.GetPrivateData().GetLocalData().SetValue(b, true);
		}
	}
	
	/// <summary>
	/// Returns null when there is no "sale" array. Node 1 is a text token, and nodes 2 onward fill
	/// placeholders in order. For example, ("sale" "tok" "50") replaces "%0" in the token's text
	/// with "50".
	/// </summary>
	public string GetSaleText()
	{
		const string kSaleTag = "sale";

		DataArray sale = arr.GetArrayWithTag(kSaleTag);
		if (sale == null ) return null;

		string tokenName = sale.GetString(1);
		string text = TextDataMgr.Instance.GetString(tokenName);

		for (int i = 2; i<sale.GetNumNodes(); i++) 
		{
			text = text.Replace("%" + (i - 2), sale.GetString(i));
		}

		return text;
	}
}

public class BeatniksExchangeItem : BeatniksStoreItem
{
	public int iconNum = 1;

	public int GetPremiumCurrencyCost() 
	{
		const string kCostTag = "premium_currency_cost";
		// Price in premium currency, compared against the player's balance by the manager's
		// exchange method.
		return arr.GetTaggedInt(kCostTag);
	}

	public override string GetTitleToken() 
	{
		string titleToken = "exchange_" + GetName();
		// A "title" tag overrides the default token, which is "exchange_" followed by the offer
		// name.
		return arr.GetTaggedString("title", titleToken);
	}

	public override string GetCostString()
	{
		return GetPremiumCurrencyCost().ToString();
	}

	public override int GetAddAmount()
	{
		return GetCurrencyToAdd();
	}

	public override string GetAddString()
	{
		// Formats with group separators and no decimals. For example, 12500 becomes "+12,500"
		// under an English culture.
		return string.Format("+{0:n0}", GetCurrencyToAdd());
	}

	public override bool GetCostsRealMoney()
	{
		return false;
	}
}

public class BeatniksIAPItem : BeatniksStoreItem
{
	/// <summary>
	/// Store product id, also used to match store details and purchase callbacks back to this
	/// offer.
	/// </summary>
	public string productID;
	/// <summary>
	/// Null until store details arrive, and reset on every details response, so IsValid reports
	/// whether the store knows this product.
	/// </summary>
	public IAPProduct productDetails;
	public int iconNum = 1;

	public bool IsValid() 
	{
		return productDetails != null;
	}

	public override string GetCostString()
	{
		if (IsValid()) {
			return productDetails.price;
		}
		else {
			return string.Empty;
		}
	}

	/// <summary>
	/// Parses the store's price text with float.TryParse. Returns 0 when details are missing or the
	/// text does not parse.
	/// </summary>
	public float GetCost() 
	{
		if (!IsValid())
			return 0;

		string price = productDetails.price;
		float priceValue = 0;
		float.TryParse(price, out priceValue);
		return priceValue;
	}

	public override bool GetCostsRealMoney()
	{
		return true;
	}

	/// <summary>
	/// Premium currency takes precedence. An offer giving 100 premium and 500 regular currency
	/// reports 100, and an offer giving neither reports 0.
	/// </summary>
	public override int GetAddAmount()
	{
		if (GetPremiumCurrencyToAdd() > 0) 
		{
			return GetPremiumCurrencyToAdd();
		}
		if( GetCurrencyToAdd() > 0 ) 
		{
			return GetCurrencyToAdd();
		}
		return 0;
	}

	public override string GetAddString()
	{
		if (GetAddAmount() > 0) 
		{
			return string.Format("+{0:n0}", GetAddAmount());
		}
		else 
		{
	 		return string.Empty;
		}
	}

	public override string GetTitleToken()
	{
		return arr.GetTaggedString("title", "iap_" + GetName());
	}
}
