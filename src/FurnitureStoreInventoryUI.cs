using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The furniture store's panel: a tab per furniture type of the "furniture" data, listing the
/// pieces that are unlocked (Furniture.IsUnlocked) and not owned yet, with their price
/// (price (bn n) (bx n)). Picking a piece raises OnFurnitureSelected (empty strings when the
/// selection is cleared); the buy button pays through InventoryMgr, adds the piece to the
/// inventory and raises OnFurniturePurchased.
/// </summary>
public class FurnitureStoreInventoryUI : MonoBehaviour
{
	public static event Action<string, string> OnFurnitureSelected;
	public static event Action OnFurniturePurchased;

	public UIGrid grid;
	public GameObject itemPrefab;
	public UIGrid tabGrid;
	public GameObject tabPrefab;
	public GameObject buyButton;
	public UILabel descriptionLabel;

	private string selectedType = string.Empty;
	private string selectedName = string.Empty;
	private List<GameObject> cells = new List<GameObject>();

	void Start()
	{
		DataArray furnitureArr = DataMgr.Instance.GetFileArray("furniture");
		for (int i = 0; i < furnitureArr.GetNumNodes(); i++)
		{
			string type = furnitureArr.GetArray(i).GetString(0);
			if (selectedType == string.Empty)
			{
				selectedType = type;
			}
			if (tabGrid)
			{
				GameObject tab = Utl.NewCell(tabPrefab, tabGrid, transform, type, null, Furniture.GetNameString(type));
				Utl.Hook(tab, () => SwitchToNamedTab(type), true);
			}
		}
		if (tabGrid)
		{
			tabGrid.Reposition();
		}
		if (buyButton)
		{
			Utl.Hook(buyButton, BuyClicked, false);
		}
		Refresh();
	}

	public string GetSelectedTabName()
	{
		return selectedType;
	}

	public void SwitchToNamedTab(string type)
	{
		if (type == selectedType)
		{
			return;
		}
		ClearSelection();
		selectedType = type;
		Refresh();
	}

	public void SelectNamedElement(string furnitureName)
	{
		selectedName = furnitureName;
		if (OnFurnitureSelected != null)
		{
			OnFurnitureSelected(selectedType, furnitureName);
		}
		Refresh();
	}

	public void ClearSelection()
	{
		if (selectedName == string.Empty)
		{
			return;
		}
		selectedName = string.Empty;
		if (OnFurnitureSelected != null)
		{
			OnFurnitureSelected(string.Empty, string.Empty);
		}
		Refresh();
	}

	/// <summary>
	/// A price in beatnickels is paid in them, otherwise the premium price in beatbux; without the
	/// money the need-money dialog opens.
	/// </summary>
	public void BuyClicked()
	{
		if (selectedName == string.Empty || InventoryMgr.Instance.HasFurniture(selectedType, selectedName))
		{
			return;
		}

		int cost, premiumCost;
		GetPrice(selectedType, selectedName, out cost, out premiumCost);
		bool premium = cost <= 0;
		int price = premium ? premiumCost : cost;
		if ((premium ? InventoryMgr.Instance.GetPremiumCurrency() : InventoryMgr.Instance.GetCurrency()) < price)
		{
			if (PopupMgr.Instance)
			{
				PopupMgr.Instance.CreateNeedMoneyDialog();
			}
			return;
		}
		if (premium)
		{
			InventoryMgr.Instance.SpendPremiumCurrency(price);
		}
		else
		{
			InventoryMgr.Instance.SpendCurrency(price);
		}

		InventoryMgr.Instance.AcquireFurniture(selectedType, selectedName);
		if (OnFurniturePurchased != null)
		{
			OnFurniturePurchased();
		}
		ClearSelection();
		Refresh();
	}

	static void GetPrice(string type, string furnitureName, out int cost, out int premiumCost)
	{
		DataArray typeArr = DataMgr.Instance.GetFileArray("furniture").GetArrayWithTag(type);
		DataArray itemArr = typeArr == null ? null : typeArr.GetArrayWithTag(furnitureName);
		DataArray priceArr = itemArr == null ? null : itemArr.GetArrayWithTag("price");
		cost = priceArr == null ? 0 : priceArr.GetTaggedInt("bn", 0);
		premiumCost = priceArr == null ? 0 : priceArr.GetTaggedInt("bx", 0);
	}

	/// <summary>
	/// Rebuilds the cells of the open type, one per piece for sale, named for the piece and
	/// showing its price.
	/// </summary>
	public void Refresh()
	{
		Utl.ClearCells(cells);
		DataArray typeArr = selectedType == string.Empty ? null : DataMgr.Instance.GetFileArray("furniture").GetArrayWithTag(selectedType);
		if (typeArr != null && InventoryMgr.Instance)
		{
			// Node 0 is the type; each later node is a piece, named by its own node 0.
			for (int i = 1; i < typeArr.GetNumNodes(); i++)
			{
				string furnitureName = typeArr.GetArray(i).GetString(0);
				if (InventoryMgr.Instance.HasFurniture(selectedType, furnitureName) || !Furniture.IsUnlocked(furnitureName))
				{
					continue;
				}
				int cost, premiumCost;
				GetPrice(selectedType, furnitureName, out cost, out premiumCost);
				Texture2D icon = OTAAssetMgr.Instance ? Furniture.GetFurnitureIcon(selectedType, furnitureName) : null;
				GameObject cell = Utl.NewCell(itemPrefab, grid, transform, furnitureName, icon, (cost > 0 ? cost : premiumCost).ToString());
				Utl.Hook(cell, () => SelectNamedElement(furnitureName), true);
				cells.Add(cell);
			}
		}

		if (buyButton)
		{
			buyButton.SetActive(selectedName != string.Empty);
		}
		if (descriptionLabel)
		{
			descriptionLabel.text = selectedName == string.Empty ? string.Empty : Furniture.GetDescriptionString(selectedName);
		}
		if (grid)
		{
			grid.Reposition();
		}
	}
}
