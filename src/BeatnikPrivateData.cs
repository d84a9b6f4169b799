/*
 * Holds one Beatnik's private state: care stats, spoken tokens, spent furniture buffs, experience,
 * an ordered queue of pending evolutions with the set of obtained ones, named float values,
 * evolution snapshots and randomized slider values. It writes this to a versioned binary stream
 * and reads it back. Save always writes the VERSION 14 layout; Load reads any version its
 * CheckVersion call accepts, discarding fields that older layouts stored and leaving defaults for
 * fields they lack. The field order in Load and Save must stay matched.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System;

public class BeatnikPrivateData : SerializableData {

    /// <summary>
    /// Raise this and add a matching version branch in Load whenever the Save layout changes.
    /// </summary>
    private const int VERSION = 14;

    private const int kSongHistoryLength = 20;


    /// <summary>
    /// Care stats start at 0.5, and their setters store any value without clamping.
    /// </summary>
    private float cleanliness = 0.5f;
    private float happiness = 0.5f;
    private float fullness = 0.5f;
    private bool evolutionHasPaid = false;
    private HashSet<string> spokenTokens = new HashSet<string>();
    private HashSet<string> spentFurnitureBuffs = new HashSet<string>();
    private int xpThisLevel = 0;
    private int receivedRewardsLevel = 0;
    private long creationTime;
    /// <summary>
    /// Holds BeatnikParts as ints in queue order; EnqueuePendingEvolution doesn't check for
    /// duplicates, so the same part can appear twice.
    /// </summary>
    private List<int> pendingEvolutions = new List<int>();
    private HashSet<int> obtainedEvolutions = new HashSet<int>();
    private Dictionary<string, float> floatKeys = new Dictionary<string, float>();
    private Dictionary<int, BeatnikPublicData> evolutionSnapshots = new Dictionary<int, BeatnikPublicData>();
    private Dictionary<string, float> randomizedSliders = new Dictionary<string, float>();

    /// <summary>
    /// Each new instance is stamped with the current time; Load overwrites it from the stream.
    /// </summary>
    public BeatnikPrivateData() {
        SetCreationTime();
    }

    public float GetHappiness() {
        return happiness;
    }

    public void SetHappiness(float f) {
        happiness = f;
    }

    public float GetFullness() {
        return fullness;
    }

    public void SetFulless(float f) {
        fullness = f;
    }

    public float GetCleanliness() {
        return cleanliness;
    }

    public void SetCleanliness(float f) {
        cleanliness = f;
    }

    public bool GetEvolutionHasPaid() {
        return evolutionHasPaid;
    }

    public void SetEvolutionHasPaid(bool b) {
        evolutionHasPaid = b;
    }

    public BeatnikParts GetPendingEvolution() {
        if (pendingEvolutions.Count > 0) {
            return (BeatnikParts)pendingEvolutions[0];
        }
        // kNumBodyParts stands for no pending evolution.
        return BeatnikParts.kNumBodyParts;
    }

    public int GetNumCompletedEvolutions() {
        return obtainedEvolutions.Count;
    }

    public void EnqueuePendingEvolution(BeatnikParts part) {
        int p = (int)part;
        pendingEvolutions.Add(p);
    }

    /// <summary>
    /// Makes part the next pending evolution: it leaves the obtained set, its first queued copy is
    /// removed, and it is reinserted at index 0. Example: queue [2, 5, 2] and undoing 2 gives [5,
    /// 2], then [2, 5, 2], so a later duplicate stays.
    /// </summary>
    public void UndoEvolution(BeatnikParts part) {
        int p = (int)part;
        obtainedEvolutions.Remove(p);
        if (pendingEvolutions.Contains(p)) {
            pendingEvolutions.Remove(p);
        }
        pendingEvolutions.Insert(0, p);
    }

    public void CompletePendingEvolution(BeatnikParts part) {
        // A part that wasn't queued is logged but still marked obtained.
        if (!pendingEvolutions.Remove((int)part)) {
            BeatniksDebugMgr.LogError("Tried to complete an evolution that wasn't pending!: " + part);
        }
        obtainedEvolutions.Add((int)part);
    }

    public bool HasEvolvedPart(BeatnikParts part) {
        return obtainedEvolutions.Contains((int)part);
    }

    public bool HasSpokenToken (string token) {
        return spokenTokens.Contains(token);
    }

    public void AddSpokenToken(string token) {
        spokenTokens.Add(token);
    }

    public void RemoveSpokenToken(string token) {
        spokenTokens.Remove(token);
    }

    public bool HasSpentFurnitureBuff(string furniture) {
        return spentFurnitureBuffs.Contains(furniture);
    }

    public void SpendFurnitureBuff(string furniture) {
        spentFurnitureBuffs.Add(furniture);
    }

    public void SetCreationTime() {
        // Whole seconds since Utl.epoch, taken in UTC; the cast drops the fraction.
        creationTime = (long)(System.DateTime.UtcNow - Utl.epoch).TotalSeconds;
    }

    public long GetCreationTime() {
        return creationTime;
    }

    public int GetXPThisLevel() {
        return xpThisLevel;
    }

    public void SetXPThisLevel(int xp) {
        xpThisLevel = xp;
        // The only setter in this class that marks the save dirty, and it needs SaveData.Instance
        // to exist.
        SaveData.Instance.DataDirtied(false);
    }

    public int GetReceivedRewardsLevel() {
        return receivedRewardsLevel;
    }

    public void SetReceivedRewardsLevel(int level) {
        receivedRewardsLevel = level;
    }

    public void SetValue(string key, float value) {
        floatKeys[key] = value;
    }

    public float GetValue(string key, float defaultValue) {
        float val;
        // A missing key returns defaultValue without storing it.
        if (!floatKeys.TryGetValue(key, out val)) {
            return defaultValue;
        }
        return val;
    }

    //evolution snapshots

    public void SetEvolutionSnapshot(BeatnikParts part, BeatnikPublicData data) {
        // Stored as a copy, and GetEvolutionSnapshot hands out another copy, so callers can't
        // change the stored snapshot through either reference.
        evolutionSnapshots[(int)part] = new BeatnikPublicData(data);
    }

    public BeatnikPublicData GetEvolutionSnapshot(BeatnikParts part) {
        BeatnikPublicData data;
        if (evolutionSnapshots.TryGetValue((int)part, out data)) {
            return new BeatnikPublicData(data);
        }
        // null when no snapshot exists for the part.
        return null;
    }

    public void ClearEvolutionSnapshot(BeatnikParts part) {
        evolutionSnapshots.Remove((int)part);
    }

    public void SetRandomizedSliders(Dictionary<string, float> dict) {
        // Keeps the caller's dictionary itself, not a copy.
        randomizedSliders = dict;
    }

    public void ClearRandomizedSliders() {
        randomizedSliders = new Dictionary<string, float>();
    }

    public Dictionary<string, float> GetRandomziedSliders() {
        return randomizedSliders;
    }

    public override void Load(BinaryReader s) {
        // Worked example for a version 8 stream: one float, the token set, two ints and a double,
        // the bool, the buff set, another float, the creation time, two ints, then xp, rewards
        // level and the three stats; evolutions, float keys, snapshots and sliders keep their
        // defaults.
        int version = DeserializeInt(s);
        CheckVersion(version, 6, VERSION, "BeatnikPrivateData");
        // Obsolete fields are still read so the stream stays aligned; their values are dropped.
        if (version < 10) {
            DeserializeFloat(s);
        }

        spokenTokens = DeserializeStringHashSet(s);

        if (version < 9) {
            DeserializeInt(s);
            DeserializeInt(s);
            DeserializeDouble(s);
        }

        evolutionHasPaid = DeserializeBool(s);
        spentFurnitureBuffs = DeserializeStringHashSet(s);

        if (version < 10) {
            DeserializeFloat(s);
        }

        creationTime = DeserializeLong(s);

        if (version < 14) {
            DeserializeInt(s);
            DeserializeInt(s);
        }

        if (version > 6) {
            xpThisLevel = DeserializeInt(s);
            receivedRewardsLevel = DeserializeInt(s);
        }
        if (version > 7) {
            happiness = DeserializeFloat(s);
            fullness = DeserializeFloat(s);
            cleanliness = DeserializeFloat(s);
        }
        if (version > 8) {
            pendingEvolutions = DeserializeIntList(s);
            obtainedEvolutions = DeserializeIntHashSet(s);
        }
        if (version > 10) {
            floatKeys = DeserializeStringFloatDict(s);
        }
        if (version > 11) {
            evolutionSnapshots = DeserializeIntSDDict<BeatnikPublicData>(s);
        }
        if (version > 12) {
            randomizedSliders = DeserializeStringFloatDict(s);
        }
    }

    public override void Save(BinaryWriter s) {
        // Writes every field in the order Load uses for version 14, with none of the legacy
        // fields.
        SerializeInt(s, VERSION);
        SerializeStringHashSet(s, spokenTokens);
        SerializeBool(s, evolutionHasPaid);
        SerializeStringHashSet(s, spentFurnitureBuffs);
        SerializeLong(s, creationTime);
        SerializeInt(s, xpThisLevel);
        SerializeInt(s, receivedRewardsLevel);
        SerializeFloat(s, happiness);
        SerializeFloat(s, fullness);
        SerializeFloat(s, cleanliness);
        SerializeIntList(s, pendingEvolutions);
        SerializeIntHashSet(s, obtainedEvolutions);
        SerializeStringFloatDict(s, floatKeys);
        SerializeIntSDDict(s, evolutionSnapshots);
        SerializeStringFloatDict(s, randomizedSliders);
    }
}
