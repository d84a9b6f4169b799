/*
 * Looks up named unlock records in local save data and locks or unlocks them. Starting unlocks are
 * applied when data loads, or right away in Start if loading already happened, but only for fresh
 * saves.
 */
using UnityEngine;

public class UnlockMgr : MonoBehaviour {
	public static UnlockMgr Instance { get; private set; }
	void Awake() {
		Instance = this;
	}

	void OnDestroy() {
		if ( Instance == this ) {
			Instance = null;
		}
		if ( SaveData.Instance ) {
			SaveData.Instance.OnDataLoaded -= Instance_OnDataLoaded;
		}
	}

	void Start() {
		SaveData.Instance.OnDataLoaded += Instance_OnDataLoaded;
		if ( SaveData.Instance.hasLoaded ) {
			SetInitialUnlocks();
		}
	}

	void Instance_OnDataLoaded (object sender, System.EventArgs e)
	{
		SetInitialUnlocks();
	}

	public UnlockSerializedData GetData( string name ) {
		return SaveData.Instance.GetPrivateData().GetLocalData().GetUnlockData( name );
	}

	public UnlockSerializedData Unlock( string name ) {
		UnlockSerializedData data = GetData( name );
		data.SetUnlocked();
		return data;
	}

	public UnlockSerializedData Lock( string name ) {
		UnlockSerializedData data = GetData( name );
		data.SetLocked();
		return data;
	}

	/// <summary>
	/// Reads the starting_unlocks list from node 1 onward. Each name is unlocked and marked as
	/// witnessed, so new saves begin with these already unlocked.
	/// </summary>
	void SetInitialUnlocks() {
		if ( !SaveData.Instance.GetPrivateData().IsFreshData() ) {
			return; // We've already done this work, it only needs to happen for new saves
		}
		DataArray unlocks = DataMgr.Instance.GetFileArray( "unlocks" );
		DataArray startingUnlocks = unlocks.GetArrayWithTag( "starting_unlocks" );
		for( int i = 1; i < startingUnlocks.GetNumNodes(); ++i ) {
			string name = startingUnlocks.GetString(i);
			UnlockSerializedData data = Unlock( name );
			data.SetWitnessedUnlocked();
		}
	}

}
