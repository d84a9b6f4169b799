using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Loads the data files (Resources "Data/NAME", DTA text) and applies the server's config patch to
/// them.
///
/// A data file is a list of nodes; ";" starts a comment that runs to the end of the line. The
/// server config is DTA text of the same form. Its entries:
/// - (FILE NODE ...) changes that file for every player;
/// - (ab_group GROUP (FILE NODE ...) ...) changes files for the players in that A/B group only;
/// - (ab_test TEST GROUP GROUP ...) declares an A/B test and its groups.
/// Each array NODE replaces the file's top-level array with the same tag (node 0), or is appended
/// when the file has none; any other NODE is appended. Title keeps the last config that applied in
/// the device save (DeviceSaveData.SetConfigModification); ApplyCachedModification and GetAbGroups
/// read it from there on the next start.
/// </summary>
public class DataMgr : MonoBehaviour
{
	const string kDataFolder = "Data/";
	const string kAbGroupTag = "ab_group";
	const string kAbTestTag = "ab_test";

	/// <summary>
	/// Files by name, loaded on first use. A file that is missing is kept as null, so it is
	/// reported once.
	/// </summary>
	private Dictionary<string, DataArray> files = new Dictionary<string, DataArray>();

	public static DataMgr Instance { get; private set; }

	/// <summary>
	/// Set by FinalizeData, once the server config has been applied.
	/// </summary>
	public bool hasFinalized { get; private set; }

	/// <summary>
	/// Raised when the data is final or has changed, so the readers reload.
	/// </summary>
	public event DefaultHandler OnDataUpdated;

	void Awake()
	{
		Instance = this;
		hasFinalized = false;
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>
	/// The whole file as one array of its top-level nodes, or null when there is no such file. The
	/// same array is returned every time; patches and reloads change it in place.
	/// </summary>
	public DataArray GetFileArray(string fileName)
	{
		DataArray arr;
		if (files.TryGetValue(fileName, out arr))
		{
			return arr;
		}
		arr = LoadFile(fileName);
		files[fileName] = arr;
		return arr;
	}

	/// <summary>
	/// Turns DTA text into the text of one array: comments are dropped, each run of whitespace
	/// outside quotes becomes one space, nodes that touch are parted by a space, and the whole is
	/// put in parentheses. "a (b c)\n; note\n" gives "(a (b c))".
	/// </summary>
	public static string CleanDTAText(string text)
	{
		StringBuilder sb = new StringBuilder(text.Length + 2);
		sb.Append('(');

		bool inQuote = false;
		bool sawSpace = false;

		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];

			if (inQuote)
			{
				sb.Append(c);
				if (c == '\\' && i + 1 < text.Length)
				{
					sb.Append(text[++i]);
				}
				else if (c == '"')
				{
					inQuote = false;
				}
				continue;
			}

			if (c == ';')
			{
				while (i + 1 < text.Length && text[i + 1] != '\n')
				{
					i++;
				}
				sawSpace = true;
				continue;
			}

			if (char.IsWhiteSpace(c) || c == '\uFEFF')
			{
				sawSpace = true;
				continue;
			}

			char last = sb[sb.Length - 1];
			if ((sawSpace || last == ')' || c == '(') && last != '(' && c != ')')
			{
				sb.Append(' ');
			}
			sawSpace = false;

			sb.Append(c);
			if (c == '\\' && i + 1 < text.Length)
			{
				sb.Append(text[++i]);
			}
			else if (c == '"')
			{
				inQuote = true;
			}
		}

		sb.Append(')');
		return sb.ToString();
	}

	/// <summary>
	/// Applies a server config to the loaded data, the A/B group entries only for the groups
	/// given. False when the config cannot be read; the data may then be partly changed, and
	/// ReloadDataFiles puts it back.
	/// </summary>
	public bool ModifyDataFile(string config, List<string> abGroups)
	{
		if (string.IsNullOrEmpty(config))
		{
			return true;
		}

		try
		{
			DataArray patch = ParseConfig(config);
			if (patch == null)
			{
				return false;
			}

			List<DataArray> fileEntries = new List<DataArray>();
			for (int i = 0; i < patch.GetNumNodes(); i++)
			{
				DataArray entry = patch.GetArray(i);
				if (!IsTaggedArray(entry))
				{
					BeatniksDebugMgr.LogError("Server config entry " + i + " is not a tagged array", BeatniksDebugMgr.Context.kConfig);
					return false;
				}

				string tag = entry.GetString(0);
				if (tag == kAbTestTag)
				{
					continue;
				}

				if (tag == kAbGroupTag)
				{
					if (entry.GetNumNodes() < 2)
					{
						BeatniksDebugMgr.LogError("Server config ab_group entry has no group", BeatniksDebugMgr.Context.kConfig);
						return false;
					}
					bool inGroup = abGroups != null && abGroups.Contains(entry.GetString(1));
					for (int j = 2; j < entry.GetNumNodes(); j++)
					{
						DataArray groupEntry = entry.GetArray(j);
						if (!IsTaggedArray(groupEntry))
						{
							BeatniksDebugMgr.LogError("Server config ab_group " + entry.GetString(1) + " holds an untagged entry", BeatniksDebugMgr.Context.kConfig);
							return false;
						}
						if (inGroup)
						{
							fileEntries.Add(groupEntry);
						}
					}
					continue;
				}

				fileEntries.Add(entry);
			}

			foreach (DataArray entry in fileEntries)
			{
				ApplyFileEntry(entry);
			}
			return true;
		}
		catch (Exception e)
		{
			BeatniksDebugMgr.LogError("Server config could not be applied: " + e.Message, BeatniksDebugMgr.Context.kConfig);
			return false;
		}
	}

	/// <summary>
	/// Applies the config kept from the last start. If it does not apply, the data is reloaded
	/// without it.
	/// </summary>
	public void ApplyCachedModification(List<string> abGroups)
	{
		string config = GetCachedModification();
		if (string.IsNullOrEmpty(config))
		{
			return;
		}

		if (!ModifyDataFile(config, abGroups))
		{
			BeatniksDebugMgr.LogError("Cached server config unsuccessful", BeatniksDebugMgr.Context.kConfig);
			ReloadDataFiles(false);
		}
	}

	/// <summary>
	/// Reads every loaded file again from Resources, dropping all config changes; a missing file
	/// stays missing. The arrays keep their identity, so readers holding one see the reloaded
	/// nodes. With raiseUpdate the readers are told through OnDataUpdated.
	/// </summary>
	public void ReloadDataFiles(bool raiseUpdate)
	{
		foreach (KeyValuePair<string, DataArray> file in files)
		{
			DataArray loaded = file.Value;
			if (loaded == null)
			{
				continue;
			}
			DataArray fresh = LoadFile(file.Key);
			if (fresh != null)
			{
				loaded.CopyNodesFrom(fresh);
			}
		}

		if (raiseUpdate)
		{
			RaiseDataUpdated();
		}
	}

	/// <summary>
	/// Marks the data final and tells the readers. It may be called more than once; each call tells
	/// them again.
	/// </summary>
	public void FinalizeData()
	{
		hasFinalized = true;
		RaiseDataUpdated();
	}

	/// <summary>
	/// The device's group in each A/B test that the kept config declares, by test name. A device
	/// always falls in the same group of a test: it is picked from a hash of the device id and the
	/// test name. A test first declared by today's config counts from the next start.
	/// </summary>
	public Dictionary<string, string> GetAbGroups()
	{
		Dictionary<string, string> groups = new Dictionary<string, string>();

		string config = GetCachedModification();
		if (string.IsNullOrEmpty(config))
		{
			return groups;
		}

		DataArray patch = ParseConfig(config);
		if (patch == null)
		{
			return groups;
		}

		for (int i = 0; i < patch.GetNumNodes(); i++)
		{
			DataArray entry = patch.GetArray(i);
			if (!IsTaggedArray(entry) || entry.GetString(0) != kAbTestTag || entry.GetNumNodes() < 3)
			{
				continue;
			}

			string test = entry.GetString(1);
			int numGroups = entry.GetNumNodes() - 2;
			groups[test] = entry.GetString(2 + PickBucket(test, numGroups));
		}

		return groups;
	}

	private void RaiseDataUpdated()
	{
		if (OnDataUpdated != null)
		{
			OnDataUpdated(this, null);
		}
	}

	private DataArray LoadFile(string fileName)
	{
		TextAsset asset = Resources.Load(kDataFolder + fileName, typeof(TextAsset)) as TextAsset;
		if (asset == null)
		{
			BeatniksDebugMgr.LogError("No data file " + fileName, BeatniksDebugMgr.Context.kConfig);
			return null;
		}
		return new DataArray(CleanDTAText(asset.text));
	}

	private string GetCachedModification()
	{
		if (SaveData.Instance == null)
		{
			return string.Empty;
		}
		return SaveData.Instance.GetDeviceData().GetConfigModification();
	}

	/// <summary>
	/// The config as an array of its entries, or null when its brackets or quotes do not match.
	/// </summary>
	private static DataArray ParseConfig(string config)
	{
		string cleaned = CleanDTAText(config);
		if (!IsBalanced(cleaned))
		{
			BeatniksDebugMgr.LogError("Server config has mismatched parentheses or quotes", BeatniksDebugMgr.Context.kConfig);
			return null;
		}
		return new DataArray(cleaned);
	}

	private static bool IsBalanced(string text)
	{
		int depth = 0;
		bool inQuote = false;
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (c == '\\')
			{
				i++;
			}
			else if (c == '"')
			{
				inQuote = !inQuote;
			}
			else if (!inQuote && c == '(')
			{
				depth++;
			}
			else if (!inQuote && c == ')')
			{
				depth--;
				if (depth < 0)
				{
					return false;
				}
			}
		}
		return depth == 0 && !inQuote;
	}

	private static bool IsTaggedArray(DataArray arr)
	{
		return arr != null && arr.GetNumNodes() > 0 && arr.GetNode(0).GetDataType() == DataNodeType.kString;
	}

	/// <summary>
	/// Replaces or appends each node after the file name in the named file.
	/// </summary>
	private void ApplyFileEntry(DataArray entry)
	{
		string fileName = entry.GetString(0);
		DataArray fileArr = GetFileArray(fileName);
		if (fileArr == null)
		{
			BeatniksDebugMgr.LogWarning("Server config skips unknown data file " + fileName, BeatniksDebugMgr.Context.kConfig);
			return;
		}

		List<DataNode> nodes = new List<DataNode>();
		for (int i = 0; i < fileArr.GetNumNodes(); i++)
		{
			nodes.Add(fileArr.GetNode(i));
		}

		for (int j = 1; j < entry.GetNumNodes(); j++)
		{
			DataNode change = entry.GetNode(j);
			int index = -1;
			if (change.GetDataType() == DataNodeType.kArray && change.Array().GetNumNodes() > 0)
			{
				DataNode tag = change.Array().GetNode(0);
				for (int k = 0; k < nodes.Count; k++)
				{
					if (nodes[k].GetDataType() == DataNodeType.kArray && nodes[k].Array().GetNumNodes() > 0 && SameTag(nodes[k].Array().GetNode(0), tag))
					{
						index = k;
						break;
					}
				}
			}

			if (index >= 0)
			{
				nodes[index] = change;
			}
			else
			{
				nodes.Add(change);
			}
		}

		DataArray changed = new DataArray();
		changed.AppendNodes(nodes);
		fileArr.CopyNodesFrom(changed);
	}

	private static bool SameTag(DataNode a, DataNode b)
	{
		if (a.GetDataType() != b.GetDataType())
		{
			return false;
		}
		if (a.GetDataType() == DataNodeType.kInt)
		{
			return a.Int() == b.Int();
		}
		return a.String() == b.String();
	}

	private static int PickBucket(string test, int numGroups)
	{
		byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier + "/" + test));
		uint value = BitConverter.ToUInt32(hash, 0);
		return (int)(value % (uint)numGroups);
	}
}
