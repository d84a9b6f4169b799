using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The client of the Rhapsody streaming service's web API. The service is not reachable from this
/// build and has no catalogue, so the client initialises itself and every search answers with no
/// songs, as the real service does when it finds nothing.
/// </summary>
public class RhapsodyWebAPI : MonoBehaviour
{
	public delegate void SearchResultHandler(List<RhapsodySong> songs);

	public static RhapsodyWebAPI Instance { get; private set; }

	void Awake()
	{
		if (Instance != null && Instance != this)
			BeatniksDebugMgr.LogWarning("RhapsodyWebAPI singleton already set...");
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	/// <summary>
	/// Searches the catalogue for songs whose title or artist matches the text. The answer comes on
	/// the next frame, as a web answer would, and is always an empty list.
	/// </summary>
	public void SearchSongs(string text, SearchResultHandler onResult)
	{
		StartCoroutine(AnswerSearch(onResult));
	}

	System.Collections.IEnumerator AnswerSearch(SearchResultHandler onResult)
	{
		yield return null;
		if (onResult != null)
			onResult(new List<RhapsodySong>());
	}
}
