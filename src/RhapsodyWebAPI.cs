using UnityEngine;

/// <summary>
/// The client of the Rhapsody streaming service's web API. The service is not reachable from this
/// build, so the client only sets itself up as the music player's companion.
/// </summary>
public class RhapsodyWebAPI : MonoBehaviour
{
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
}
