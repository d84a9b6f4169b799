/*
 * Holds one unlock's unlocked and witnessed flags, raises an event when they change, and persists
 * them as a version number followed by the two flags.
 */
using System.IO;

public class UnlockSerializedData : SerializableData {

	public event DefaultHandler OnUnlocked;
	public event DefaultHandler OnLocked;
	public event DefaultHandler OnWitnessedUnlock;

	private bool unlocked;
	private bool witnessedUnlock;

	private const int VERSION = 2;

	public UnlockSerializedData() {
		unlocked = false;
		witnessedUnlock = false;
	}

	public bool GetUnlocked() {
		return unlocked;
	}

	public bool GetWitnessedUnlock() {
		return witnessedUnlock;
	}

	public void SetUnlocked() {
		// Events fire only on an actual transition, so repeated SetUnlocked or SetLocked calls
		// raise nothing.
		if (!unlocked) {
			unlocked = true;
			if (OnUnlocked != null) {
				OnUnlocked(this, null);
			}
		}
	}

	public void SetLocked() {
		if (unlocked) {
			unlocked = false;
			if (OnLocked != null) {
				OnLocked(this, null);
			}
		}
	}

	public void SetWitnessedUnlocked() {
		// Unlike the lock setters, this raises OnWitnessedUnlock on every call, even when the
		// unlock was already witnessed.
		witnessedUnlock = true;
		if (OnWitnessedUnlock != null) {
			OnWitnessedUnlock(this, null);
		}
	}

	public override void Load(BinaryReader s) {
		// Reads in the same order Save writes; loading changes the flags without raising any
		// event.
		int version = DeserializeInt(s);
		CheckVersion(version, VERSION, VERSION, "UnlockSerializedData");
		unlocked = DeserializeBool(s);
		witnessedUnlock = DeserializeBool(s);
	}

	public override void Save (BinaryWriter s) {
		SerializeInt(s, VERSION);
		SerializeBool(s, unlocked);
		SerializeBool(s, witnessedUnlock);
	}
}
