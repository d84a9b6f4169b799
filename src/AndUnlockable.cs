/*
 * Combines several named unlock records into one Unlockable. It counts as unlocked only when every
 * record is unlocked, or when CheatMgr.allUnlocked is set. Start fetches each record from
 * UnlockMgr by name and hooks its lock, unlock and witness events, whose handlers re-raise this
 * component's own OnUnlocked or OnLocked and refresh availability. After a save load the records
 * are unhooked and fetched again by name.
 */
using System;
using System.Collections.Generic; 
using UnityEngine;

public class AndUnlockable : Unlockable {

	public event DefaultHandler OnUnlocked;
	public event DefaultHandler OnLocked;

	public string[] unlockNames;
	/// <summary>
	/// Non-empty names from unlockNames plus any added by SetUnlockName; kept so the records can be
	/// fetched again after a save load.
	/// </summary>
	private List<string> unlockNameList;
	private List<UnlockSerializedData> data;

	protected override void Start () {
		data = new List<UnlockSerializedData>();
		unlockNameList = new List<string>();
		if (UnlockMgr.Instance) {
			for (int i = 0 ; i < unlockNames.Length ; i++) {
				string unlockName = unlockNames[i];
				// Empty names are skipped, so they never count toward the combined state.
				if (unlockName != string.Empty) {
					UnlockSerializedData d = UnlockMgr.Instance.GetData(unlockName);
					data.Add(d);
					d.OnUnlocked += new DefaultHandler(data_OnUnlocked);
					d.OnLocked += new DefaultHandler(data_OnLocked);
					d.OnWitnessedUnlock += new DefaultHandler(data_OnWitnessedUnlock);
					unlockNameList.Add(unlockName);
				}
			}
		}

		if (SaveData.Instance) {
			SaveData.Instance.OnDataLoaded += new DefaultHandler(Instance_OnDataLoaded);
		}

		CheatMgr.OnCheatUnlock += new DefaultHandler(CheatMgr_OnCheatUnlock);
		RefreshAvailableState();
	}

	/// <summary>
	/// Unhooks the records held so far, then asks UnlockMgr again for each stored name, so the
	/// handlers follow whichever records it returns after the load.
	/// </summary>
	protected virtual void Instance_OnDataLoaded (object sender, EventArgs e) {
		foreach (UnlockSerializedData l in data) {
			if (l != null) {
				l.OnUnlocked -= new DefaultHandler(data_OnUnlocked);
				l.OnLocked -= new DefaultHandler(data_OnLocked);
				l.OnWitnessedUnlock -= new DefaultHandler(data_OnWitnessedUnlock);
			}
		}
		data.Clear();
		for (int i = 0 ; i < unlockNameList.Count ; i++) {
			string unlockName = unlockNameList[i];
			if (unlockName != string.Empty && UnlockMgr.Instance) {
				UnlockSerializedData d = UnlockMgr.Instance.GetData(unlockName);
				data.Add(d);
				d.OnUnlocked += new DefaultHandler(data_OnUnlocked);
				d.OnLocked += new DefaultHandler(data_OnLocked);
				d.OnWitnessedUnlock += new DefaultHandler(data_OnWitnessedUnlock);
			}
		}
		RefreshAvailableState();
	}

	/// <summary>
	/// OnUnlocked, OnLocked and OnWitnessedUnlock are all removed from the records here.
	/// </summary>
	protected override void OnDestroy () {
		foreach (UnlockSerializedData d in data) {
			if (d != null) {
				d.OnUnlocked -= new DefaultHandler(data_OnUnlocked);
				d.OnLocked -= new DefaultHandler(data_OnLocked);
				d.OnWitnessedUnlock -= new DefaultHandler(data_OnWitnessedUnlock);
			}
		}
		if (SaveData.Instance) {
			SaveData.Instance.OnDataLoaded -= new DefaultHandler(Instance_OnDataLoaded);
		}
		CheatMgr.OnCheatUnlock -= new DefaultHandler(CheatMgr_OnCheatUnlock);
	}

	public override void SetUnlockName(string unlockName) {
		// Duplicate names are ignored, so a record is hooked at most once through this path.
		if (unlockNameList.Contains(unlockName)) { return; }
		// The combined state is taken before and after adding the record so an event fires only on
		// a change: if all records were unlocked and the new one is locked, true becomes false and
		// OnLocked fires.
		bool oldValue = IsUnlocked();
		unlockNameList.Add(unlockName);
		if (unlockName != string.Empty && UnlockMgr.Instance) {
			UnlockSerializedData d = UnlockMgr.Instance.GetData(unlockName);
			d.OnUnlocked += new DefaultHandler(data_OnUnlocked);
			d.OnLocked += new DefaultHandler(data_OnLocked);
			data.Add(d);
		}

		if (oldValue != IsUnlocked()) {
			if (IsUnlocked()) {
				if (OnUnlocked != null) {
					OnUnlocked(this, null);
				}
			}
			else {
				if (OnLocked != null) {
					OnLocked(this, null);
				}
			}
		}

		RefreshAvailableState();
	}

	protected override void data_OnUnlocked(object sender, System.EventArgs e) {
		// Fires only once the combined state is unlocked: with records a and b both locked,
		// unlocking a raises nothing, and unlocking b afterwards raises OnUnlocked.
		if (IsUnlocked() && OnUnlocked != null) {
			OnUnlocked(this, null);
		}
		RefreshAvailableState();
	}

	protected override void data_OnLocked(object sender, System.EventArgs e) {
		if (!IsUnlocked() && OnLocked != null) {
			OnLocked(this, null);
		}
		RefreshAvailableState();
	}

	public override bool IsUnlocked() {
		if (CheatMgr.allUnlocked) { return true; }
		// With an empty record list the loop never runs, so the result is true.
		foreach (UnlockSerializedData d in data) {
			if (!d.GetUnlocked()) {
				return false;
			}
		}
		return true;
	}

	public override bool HasUnlockBeenWitnessed() {
		if (CheatMgr.allUnlocked) { return true; }
		foreach (UnlockSerializedData d in data) {
			if (!d.GetWitnessedUnlock()) {
				return false;
			}
		}
		return true;
	}

	public override void WitnessedUnlock() {
		foreach (UnlockSerializedData d in data) {
			d.SetWitnessedUnlocked();
		}
	}

	/// <summary>
	/// Returns the inherited isAvailable flag rather than recomputing it from the records.
	/// </summary>
	public override bool IsAvailable () {
		return isAvailable;
	}

	protected override void CheatMgr_OnCheatUnlock (object sender, System.EventArgs args) {
		// Each SetUnlocked raises the record's OnUnlocked only if it was locked, which routes back
		// into data_OnUnlocked.
		foreach (UnlockSerializedData d in data) {
			d.SetUnlocked();
		}
	}
}
