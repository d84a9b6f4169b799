using System.Collections.Generic;
using System.IO;
using UnityEngine;


/// <summary>
/// This should contain data specific to one platform, for example which forms of DLC we have. It shouldn't reference any client data
/// if it doesn't need to, since we will keep at least one CName list that we can use to verify against regardless of the client version.
/// </summary>
public class DeviceSaveData : SaveDataFile
{
	/// <summary>
	/// Raising this means appending fields at the end of Save and adding a matching "version &gt;
	/// n" branch in Load, so older files still read.
	/// </summary>
	private const int VERSION = 5;

	private string configModification = string.Empty;

	private Dictionary<string, int> assetBundles = new Dictionary<string, int>();
	private string sceneBundleClientVersion = string.Empty;
    private Dictionary<string, string> deviceStrings = new Dictionary<string, string>();


	/// <summary>
	/// Maps group identifier to whether the group bundle has been completely downloaded. This is used for a progress bar.
	/// </summary>
	private Dictionary<string, bool> assetBundleDownloadComplete = new Dictionary<string, bool>();

	/// <summary>
	/// Maps song group tagged value to whether the song for that group has been completely downloaded. This is used for a progress bar.
	/// </summary>
	private Dictionary<string, bool> songDownloadComplete = new Dictionary<string, bool>();


    public DeviceSaveData()
    {
		configModification = string.Empty;
		assetBundles = new Dictionary<string, int>();
    }

	public string GetConfigModification()
	{
		return this.configModification;
	}

	public void SetConfigModification(string s)
	{
		this.configModification = s;
	}

	/// <summary>
	/// Only says a version was recorded for the bundle, not that its download finished. That is
	/// tracked separately in assetBundleDownloadComplete.
	/// </summary>
	public bool HasAssetBundle(string identifier)
	{
		return this.assetBundles.ContainsKey(identifier);
	}

	public int GetAssetBundleVersion(string identifier)
	{
		int ret;
		if (this.assetBundles.TryGetValue(identifier, out ret))
		{
			return ret;
		}
		// -1 marks a bundle with no recorded version, so any real version compares as newer.
		return -1;
	}
	/// <summary>
	/// Sets the asset bundle version, overwriting if the bundle already exists in the list.
	/// </summary>
	/// <param name="identifier"></param>
	/// <param name="version"></param>
	public void SetAssetBundleVersion(string identifier, int version)
	{
		this.assetBundles[identifier] = version;
	}

	public bool GetAssetBundleDownloadComplete(string identifier)
	{
		bool complete;
		if (this.assetBundleDownloadComplete.TryGetValue(identifier, out complete))
		{
			return complete;
		}
		// Unknown bundles count as not downloaded. Songs take the opposite default below.
		return false;
	}
	/// <summary>
	/// Sets the asset bundle download complete state, as part of a progress bar.
	/// </summary>
	/// <param name="identifier"></param>
	/// <param name="complete"></param>
	public void SetAssetBundleDownloadComplete(string identifier, bool complete)
	{
		this.assetBundleDownloadComplete[identifier] = complete;
	}
	
	public bool GetSongDownloadComplete(string identifier)
	{
		bool complete;
		if (this.songDownloadComplete.TryGetValue(identifier, out complete))
		{
			return complete;
		}
		// Unknown song groups count as downloaded, so groups never tracked don't hold up the
		// progress bar.
		return true;
	}
	/// <summary>
	/// Sets the song download complete state, as part of a progress bar.
	/// </summary>
	/// <param name="identifier"></param>
	/// <param name="complete"></param>
	public void SetSongDownloadComplete(string identifier, bool complete)
	{
		this.songDownloadComplete[identifier] = complete;
	}

	public string GetSceneBundleClientVersion()
	{
		return this.sceneBundleClientVersion;
	}
	public void SetSceneBundleClientVersion(string s)
	{
		this.sceneBundleClientVersion = s;
	}
    
    public void SetValue(string key, string value)
    {
        this.deviceStrings[key] = value;
    }
    /// <summary>
    /// These keys are separate from the profile values in LocalSerializedData and fire no change
    /// events.
    /// </summary>
    public string GetValue(string key, string defaultValue)
    {
        string ret;
        if(this.deviceStrings.TryGetValue(key, out ret))
        {
            return ret;
        }
        return defaultValue;
    }

	/// <summary>
	/// Field order here is the file format. Load reads the same sequence and gates each later field
	/// on the version written first.
	/// </summary>
	public override void Save(BinaryWriter s)
	{
		SerializableData.SerializeInt(s, VERSION);

		SerializableData.SerializeString(s, configModification);
		SerializableData.SerializeStringIntDict(s, this.assetBundles);
		SerializableData.SerializeString(s, sceneBundleClientVersion);
        SerializableData.SerializeStringStringDict(s, deviceStrings);
		SerializableData.SerializeStringBoolDict(s, this.assetBundleDownloadComplete);
		SerializableData.SerializeStringBoolDict(s, this.songDownloadComplete);
	}

	public override void Load(BinaryReader s)
	{
		int version = SerializableData.DeserializeInt(s);
		// Files from version 1 up to VERSION are accepted. Each branch below reads only the fields
		// that existed by that version and leaves the rest at their defaults.
		CheckVersion(version, 1, VERSION, "DeviceSaveData");

		configModification = SerializableData.DeserializeString(s);
		// Version 1 files end after configModification, so assetBundles stays empty.
		if (version > 1)
		{
			assetBundles = SerializableData.DeserializeStringIntDict(s);
		}
		
		if (version > 2) {
			sceneBundleClientVersion = SerializableData.DeserializeString(s);
		}

        if (version > 3)
        {
            this.deviceStrings = SerializableData.DeserializeStringStringDict(s);
        }

		// Both download maps were added together in version 5 and are read as a pair.
		if (version > 4)
		{
			this.assetBundleDownloadComplete = SerializableData.DeserializeStringBoolDict(s);
			this.songDownloadComplete = SerializableData.DeserializeStringBoolDict(s);
		}
		else
		{
			// Collections from previous saves are considered already downloaded since that isn't tracked.
			foreach (string key in this.assetBundles.Keys)
			{
				// songDownloadComplete stays empty here, so every song group reports complete
				// through GetSongDownloadComplete's default.
				this.assetBundleDownloadComplete[key] = true;
			}
		}
	}

	override protected string GetLocalSaveFilePath()
	{
		return GetLocalSaveFilePathStatic();
	}

	/// <summary>
	/// The two download-complete maps are not reset here and keep whatever they already hold.
	/// </summary>
	public override void CreateDefaultData()
	{
		configModification = string.Empty;
		assetBundles = new Dictionary<string, int>();
		sceneBundleClientVersion = string.Empty;
        this.deviceStrings = new Dictionary<string, string>();
	}

	override protected string DebugIdentifier()
	{
		return "DeviceSaveData";
	}

	private static string GetLocalSaveFilePathStatic()
	{
		// The file sits in Unity's per-install persistent folder, so it is lost when the app is
		// removed. It never moves between devices.
		return Application.persistentDataPath + "/device.sav";
	}

	public static void DeleteLocalFile()
	{
		string path = GetLocalSaveFilePathStatic();
		// A missing file is not an error, so this can be called repeatedly.
		if (File.Exists(path))
		{
			File.Delete(path);
		}
	}
}
