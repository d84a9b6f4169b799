using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The furniture picker of the furniture scene: a tab per furniture type of the "furniture"
/// data, listing the pieces owned (InventoryMgr). Picking a piece raises OnFurnitureSelected
/// (empty strings when cleared) and shows whether it already stands in the current pet's
/// apartment; the add and remove buttons raise OnFurnitureAdd and OnFurnitureRemove, which the
/// scene carries out.
/// </summary>
public class FurnitureInventoryUI : MonoBehaviour
{
	public static event Action<string, string> OnFurnitureSelected;
	public static event DefaultHandler OnFurnitureAdd;
	public static event DefaultHandler OnFurnitureRemove;

	public UIGrid grid;
	public GameObject itemPrefab;
	public UIGrid tabGrid;
	public GameObject tabPrefab;
	public GameObject addButton;
	public GameObject removeButton;

	private GameObject furnitureInApartmentObj;
	private GameObject furnitureObj;

	private string selectedType = string.Empty;
	private string selectedName = string.Empty;
	private List<GameObject> cells = new List<GameObject>();

	/// <summary>
	/// The marker shown while the selected piece is already in the apartment.
	/// </summary>
	public void SetFurnitureInApartmentObj(GameObject obj)
	{
		furnitureInApartmentObj = obj;
		UpdateSelectionState();
	}

	/// <summary>
	/// The scene's preview root, shown only while a piece is selected.
	/// </summary>
	public void SetFurnitureObj(GameObject obj)
	{
		furnitureObj = obj;
		UpdateSelectionState();
	}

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
		if (addButton)
		{
			Utl.Hook(addButton, AddClicked, false);
		}
		if (removeButton)
		{
			Utl.Hook(removeButton, RemoveClicked, false);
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
		UpdateSelectionState();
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
		UpdateSelectionState();
	}

	public void AddClicked()
	{
		if (selectedName == string.Empty || IsInApartment())
		{
			return;
		}
		if (OnFurnitureAdd != null)
		{
			OnFurnitureAdd(this, EventArgs.Empty);
		}
		UpdateSelectionState();
	}

	public void RemoveClicked()
	{
		if (selectedName == string.Empty || !IsInApartment())
		{
			return;
		}
		if (OnFurnitureRemove != null)
		{
			OnFurnitureRemove(this, EventArgs.Empty);
		}
		UpdateSelectionState();
	}

	/// <summary>
	/// Whether the selected piece is in the current pet's apartment data.
	/// </summary>
	public bool IsInApartment()
	{
		if (selectedName == string.Empty || SaveData.Instance == null || !BeatnikMgr.Instance)
		{
			return false;
		}
		int idx = BeatnikMgr.Instance.currentBeatnikIdx;
		if (idx < 0 || idx >= SaveData.Instance.GetPrivateData().GetApartmentDataCount())
		{
			return false;
		}
		ApartmentSerializedData data = SaveData.Instance.GetPrivateData().GetApartmentData(idx);
		return data.furniture.ContainsKey(Furniture.GetSerializationName(selectedType, selectedName));
	}

	void UpdateSelectionState()
	{
		bool selected = selectedName != string.Empty;
		bool placed = IsInApartment();
		if (furnitureInApartmentObj)
		{
			furnitureInApartmentObj.SetActive(placed);
		}
		if (furnitureObj)
		{
			furnitureObj.SetActive(selected);
		}
		if (addButton)
		{
			addButton.SetActive(selected && !placed);
		}
		if (removeButton)
		{
			removeButton.SetActive(placed);
		}
	}

	/// <summary>
	/// Rebuilds the cells of the open type, one per owned piece, named for the piece.
	/// </summary>
	public void Refresh()
	{
		Utl.ClearCells(cells);
		if (selectedType != string.Empty && InventoryMgr.Instance)
		{
			List<string> owned = new List<string>(InventoryMgr.Instance.GetOwnedFurniture(selectedType));
			owned.Sort(string.CompareOrdinal);
			foreach (string furnitureName in owned)
			{
				string item = furnitureName;
				Texture2D icon = OTAAssetMgr.Instance ? Furniture.GetFurnitureIcon(selectedType, item) : null;
				GameObject cell = Utl.NewCell(itemPrefab, grid, transform, item, icon, Furniture.GetNameString(item));
				Utl.Hook(cell, () => SelectNamedElement(item), true);
				cells.Add(cell);
			}
		}
		if (grid)
		{
			grid.Reposition();
		}
		UpdateSelectionState();
	}
}
