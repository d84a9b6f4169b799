/*
 * Keeps a singleton table that maps simplified genre names to bucket names, built from the
 * "genres" and "genre_mapping" data files. The table is built in Awake and rebuilt whenever
 * DataMgr raises OnDataUpdated. GetGenreBucket reads that table and returns "undefined" when it
 * has no match. GetGenreString looks up a genre's display text through its name token.
 */
using UnityEngine;
using P31;
using P31.Utils;
using System.Collections.Generic;

[ExecuteInEditMode]
public class GenreDataMgr : MonoBehaviour
{
	private HashSet<string> genres;

	public Dictionary<string,string> genreMapping;

	static public string kUndefined = @"undefined";

	static public GenreDataMgr Instance { get; private set; }

	void Awake()
	{
		Instance = this;
		LoadConfig();
	}

	void Start()
	{
		if (DataMgr.Instance != null)
		{
			DataMgr.Instance.OnDataUpdated += Instance_OnDataUpdated;
		}
	}

	void OnDestroy()
	{
		if (DataMgr.Instance != null)
		{
			DataMgr.Instance.OnDataUpdated -= Instance_OnDataUpdated;
		}
	}

	void Instance_OnDataUpdated (object sender, System.EventArgs e)
	{
		LoadConfig();
	}
	void LoadConfig()
	{
		// New collections replace the old ones, so a reload drops stale entries.
		genreMapping = new Dictionary<string, string>();
		genres = new HashSet<string>();

		DataArray genresArr = DataMgr.Instance.GetFileArray(@"genres");
		for (int i = 0; i < genresArr.GetNumNodes(); i++)
		{
			DataArray elem = genresArr.GetArray(i);
			string genreName = elem.GetString(0);
			genres.Add(genreName);
		}

		DataArray genreMappingArr = DataMgr.Instance.GetFileArray(@"genre_mapping");
		// Row 0 of the mapping file is skipped, unlike in the genres loop.
		for (int i = 1; i < genreMappingArr.GetNumNodes(); i++)
		{
			DataArray elem = genreMappingArr.GetArray(i);
			string genreName = elem.GetString(0);
			string bucketName = elem.GetString(1);

			// Only buckets listed in the genres file are accepted.
			if (!genres.Contains(bucketName))
			{
				BeatniksDebugMgr.LogWarning(@"Genre " + genreName + @" references unknown bucket " + bucketName);
				continue;
			}

			// A later row with the same simplified name overwrites an earlier one.
			genreMapping[genreName.SimplifyString()] = bucketName;
		}
	}

	public string GetGenreBucket(string genre)
	{
		if (genre == null)
		{
			return kUndefined;
		}

		// Keys were simplified when stored, so the lookup must simplify the same way.
		string simpleGenre = genre.SimplifyString();
		string bucketName;
		if (genreMapping.TryGetValue(simpleGenre, out bucketName))
		{
			return bucketName;
		}
		else
		{
			return kUndefined;
		}
	}

	public string GetGenreString(string genre)
	{
		try
		{
			DataArray genresArr = DataMgr.Instance.GetFileArray(@"genres");
			DataArray genreArr = genresArr.GetArrayWithTag(genre);
			string tokenName = genreArr.GetTaggedString("name_token");
			return TextDataMgr.Instance.GetString(tokenName);
		}
		catch
		{
			BeatniksDebugMgr.LogError("Couldn't find name for genre " + genre);
			return genre;
		}
	}
}
