/*
 * Wraps one collectible entry from the mine data. Element 0 is its name, and the texture, text
 * tokens and rarity fall back to name-based defaults. MiningMgr sets group and collection.
 */
using UnityEngine;

public class MiningCollectible {
	private DataArray arr;
	public string group;
	public MiningCollection collection;

	public MiningCollectible(DataArray arr) {
		this.arr = arr;
	}

	public string GetName() {
		return arr.GetString(0);
	}

	public Texture2D GetTexture() {
		string textureName = arr.GetTaggedString("tex", GetName());
		return OTAAssetMgr.Instance.GetAsset<Texture2D>("mine", textureName);
	}

	public static Texture2D GetUnknownTexture() {
		return OTAAssetMgr.Instance.GetAsset<Texture2D>("mine", "icon_question_mark");
	}

	public string GetNameString() {
		return TextDataMgr.Instance.GetString(arr.GetTaggedString("name", arr.GetString(0) + "_name"));
	}

	public string GetDescriptionString() {
		return TextDataMgr.Instance.GetString(arr.GetTaggedString("desc", arr.GetString(0) + "_desc"));
	}

	public int GetRarity() {
		return arr.GetTaggedInt("rarity", 1);
	}

	public int GetPrice() {
		// Looks up the price in the mine file's rarity table by this piece's rarity, which is 1
		// when untagged.
		return DataMgr.Instance.GetFileArray("mine").GetArrayWithTag("rarity").GetArrayWithTag(GetRarity()).GetTaggedInt("price");
	}
}
