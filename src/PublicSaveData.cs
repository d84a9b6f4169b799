/*
 * Holds a list of per-user Beatnik public records and a player name, and stores them as a
 * versioned binary record through the base class's encrypted file and Base64 paths. Save writes
 * the version, then the list, then the identifier, and refreshes the identifier from Play Games
 * sign-in just before writing it. Load reads the version first and reads the identifier only for
 * versions above 2. The local copy lives at persistentDataPath/public.sav.
 */
using System.Collections.Generic;
using UnityEngine;

public class PublicSaveData : SaveDataFile
{
	/// <summary>
	/// Written first by Save, and Load reads the identifier only when the stored version is greater
	/// than 2.
	/// </summary>
	private const int VERSION = 3;
	
	// Beatnik data for this user
	private List<BeatnikPublicData> beatnikData = new List<BeatnikPublicData>();
	
	/// <summary>
	/// Replaced by the signed-in player's name on each Save, and kept as it is when not signed in
	/// or when the lookup throws.
	/// </summary>
	private string playerIdentifier = string.Empty;
	
	public PublicSaveData()
	{
		
	}
	
	public int GetBeatnikDataCount()
	{
		return beatnikData.Count;
	}
	
	public BeatnikPublicData GetBeatnikData(int i)
	{
		// There is no bounds check here, so an index outside 0 to count-1 throws from the List
		// indexer.
		return beatnikData[i];
	}
	
	public void AddBeatnikData(BeatnikPublicData data)
	{
		beatnikData.Add (data);
	}
	
	public override void Save (System.IO.BinaryWriter s)
	{
		SerializableData.SerializeInt(s, VERSION);
		SerializableData.SerializeSDList(s, beatnikData);
		// Runs before the identifier is written, so the saved name matches the current sign-in.
		SetPlayerIdentifierToThis();
		SerializableData.SerializeString(s, playerIdentifier);
	}
	
	public override void Load (System.IO.BinaryReader s)
	{
		int version = SerializableData.DeserializeInt(s);
		CheckVersion(version, 2, VERSION, "PublicSaveData");
		
		beatnikData = SerializableData.DeserializeSDList<BeatnikPublicData>(s);
		// Version 2 data ends after the list, so the identifier keeps its current value.
		if (version > 2) {
			playerIdentifier = SerializableData.DeserializeString(s);
		}
	}
	
	protected override string GetLocalSaveFilePath() {
		return GetLocalSaveFilePathStatic();
	}
	
	public override void CreateDefaultData() {
		beatnikData = new List<BeatnikPublicData>();
	}
	
	protected override string DebugIdentifier ()
	{
		return "PublicSaveData";
	}
	
	private static string GetLocalSaveFilePathStatic() {
		return Application.persistentDataPath + "/public.sav";
	}
	
	public static void DeleteLocalFile ()
	{
		string path = GetLocalSaveFilePathStatic();
		if (System.IO.File.Exists (path)) {
			System.IO.File.Delete(path);
		}
	}
	
	/// <summary>
	/// Null never reaches SerializeString, because a null name is replaced by the empty string.
	/// </summary>
	private void SetPlayerIdentifierToThis() {
		string s;
		try {
			if (PlayGameServices.isSignedIn()) {
				s = PlayGameServices.getLocalPlayerInfo().name;
			}
			else {
				s = playerIdentifier;
			}
		}
		catch (System.Exception e) {
			Debug.LogException(e);
			s = playerIdentifier;
		}
		
		playerIdentifier = s;
		
		if (playerIdentifier == null) {
			playerIdentifier = string.Empty;
		}
	}
	
	public string GetPlayerIdentifier() {
		return playerIdentifier;
	}
}
