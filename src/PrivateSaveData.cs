/*
 * Bundles the private save into one file: beatnik records, inventory, apartments, per-install
 * LocalSerializedData and a PublicSaveData, written in that order after a version number and read
 * back in the same order. A fresh-data flag is set by construction and by CreateDefaultData, and
 * only a completed Load clears it. Callers can use it to tell a newly started profile from a
 * loaded one.
 */
using System.Collections.Generic;
using System.IO;


/// <summary>
/// Contains private local data that should also sync up to the server
/// </summary>
public class PrivateSaveData : SaveDataFile
{
	private const int VERSION = 4;

	private List<BeatnikPrivateData> beatnikData;
	private InventorySerializedData inventoryData;
	private List<ApartmentSerializedData> apartmentData;
    private LocalSerializedData localData = new LocalSerializedData();
    private PublicSaveData publicSave = new PublicSaveData();
	private bool isFreshData;

	public PrivateSaveData()
	{
		beatnikData = new List<BeatnikPrivateData>();
		inventoryData = new InventorySerializedData();
		apartmentData = new List<ApartmentSerializedData>();
        this.localData = new LocalSerializedData();
        this.publicSave = new PublicSaveData();
		isFreshData = true;
	}

	public bool IsFreshData()
	{
		return isFreshData;
	}

	public int GetBeatnikDataCount()
	{
		return beatnikData.Count;
	}
	public BeatnikPrivateData GetBeatnikData(int i)
	{
		return beatnikData[i];
	}
	public void AddBeatnikData(BeatnikPrivateData data)
	{
		beatnikData.Add(data);
	}

	public int GetApartmentDataCount()
	{
		return apartmentData.Count;
	}
	public ApartmentSerializedData GetApartmentData(int i)
	{
		return apartmentData[i];
	}
	public void AddApartmentData(ApartmentSerializedData data)
	{
		apartmentData.Add(data);
	}
	public LocalSerializedData GetLocalData()
	{
		return localData;
	}

	public InventorySerializedData GetInventoryData()
	{
		return inventoryData;
	}

    public PublicSaveData GetPublicSave()
    {
        return this.publicSave;
    }

    override public void Save(BinaryWriter s)
    {
        SerializableData.SerializeInt(s, VERSION);
        SerializableData.SerializeSDList<BeatnikPrivateData>(s, beatnikData);
        inventoryData.Save(s);
        SerializableData.SerializeSDList<ApartmentSerializedData>(s, apartmentData);
        localData.Save(s);
        publicSave.Save(s);
    }

    override public void Load(BinaryReader s)
	{
        int version = SerializableData.DeserializeInt(s);
        // The accepted range runs from one below VERSION up to VERSION, so this format keeps
        // compatibility with a single older version.
        CheckVersion(version, VERSION - 1, VERSION, "PrivateSaveData");

		beatnikData = SerializableData.DeserializeSDList<BeatnikPrivateData>(s);
		// Inventory, local and public data load into their existing objects, while the two lists
		// are replaced outright.
		inventoryData.Load(s);
		apartmentData = SerializableData.DeserializeSDList<ApartmentSerializedData>(s);
        localData.Load(s);
        publicSave.Load(s);
		isFreshData = false;
	}

	override protected string GetLocalSaveFilePath()
	{
		return GetLocalSaveFilePathStatic();
	}

	/// <summary>
	/// Replaces every part and calls the nested CreateDefaultData methods, so local ad pacing and
	/// public data get their initial values.
	/// </summary>
	public override void CreateDefaultData()
	{
		beatnikData = new List<BeatnikPrivateData>();
		inventoryData = new InventorySerializedData();
		apartmentData = new List<ApartmentSerializedData>();
        this.localData = new LocalSerializedData();
        this.localData.CreateDefaultData();
        this.publicSave = new PublicSaveData();
        this.publicSave.CreateDefaultData();
		isFreshData = true;
	}

	override protected string DebugIdentifier()
	{
		return "PrivateSaveData";
	}

	private static string GetLocalSaveFilePathStatic()
	{
		return UnityEngine.Application.persistentDataPath + "/private.sav";
	}

	public static void DeleteLocalFile()
	{
		string path = GetLocalSaveFilePathStatic();
		if (File.Exists(path))
		{
			File.Delete(path);
		}
	}
}
