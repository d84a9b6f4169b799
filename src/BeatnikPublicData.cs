/*
 * Holds a Beatnik's public appearance and identity: part names indexed by BeatnikParts, accessory
 * names indexed by BeatnikAccessories, slider values, palette, name, personality and level, with a
 * versioned binary Save and Load. A copy constructor duplicates the arrays and the slider
 * dictionary, so the copy can change without touching the source. The name's profanity check is
 * cached and reset when the name changes.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class BeatnikPublicData : SerializableData {

    private const int VERSION = 4;

    private string[] parts;
    private Dictionary<string,float> sliderValues;
    private string palette = string.Empty;
    private string[] accessories;
    private string name = string.Empty;
    private string personality = string.Empty;
    /// <summary>
    /// cachedNameProfane says whether nameProfane holds a computed or assigned answer; neither
    /// field is saved or copied.
    /// </summary>
    private bool cachedNameProfane = false;
    private bool nameProfane = false;
    private int level = 1;

    public BeatnikPublicData() {
        // Every slot starts as an empty string rather than null.
        parts = new string[(int)BeatnikParts.kNumBodyParts];
        for (int i = 0; i < (int)BeatnikParts.kNumBodyParts; i++) {
            parts[i] = string.Empty;
        }
        sliderValues = new Dictionary<string,float>();
        accessories = new string[(int)BeatnikAccessories.NumAccessoryParts];
        for (int i = 0; i < (int)BeatnikAccessories.NumAccessoryParts; i++) {
            accessories[i] = string.Empty;
        }
        level = 1;
    }

    /// <summary>
    /// The profanity cache isn't copied, so the copy checks its name again on its first
    /// IsNameProfane call.
    /// </summary>
    public BeatnikPublicData(BeatnikPublicData data) {
        parts = new string[(int)BeatnikParts.kNumBodyParts];
        accessories = new string[(int)BeatnikAccessories.NumAccessoryParts];
        // CopyTo needs each source array to fit in the enum-sized target.
        data.parts.CopyTo(parts, 0);
        sliderValues = new Dictionary<string, float>(data.sliderValues);
        palette = data.palette;
        data.accessories.CopyTo(accessories, 0);
        name = data.name;
        personality = data.personality;
        level = data.level;
    }

    public string GetPart(BeatnikParts part) {
        return parts[(int)part];
    }

    public void SetPart(BeatnikParts part, string partName) {
        parts[(int)part] = partName;
        if(SaveData.Instance != null)
            SaveData.Instance.DataDirtied(true);
    }

    public float GetSliderValue(string slider) {
        float val;
        // A slider never read or set reports 0.5, and that 0.5 is stored, so it is saved along
        // with the rest.
        if (sliderValues.TryGetValue(slider, out val))
            return val;
        else 
            sliderValues[slider] = 0.5f;
        return 0.5f;
    }

    public void SetSliderValue(string slider, float value) {
        sliderValues[slider] = value;
    }

    public string GetColorPalette() {
        return palette;
    }

    public void SetColorPalette(string palette) {
        this.palette = palette;
    }

    public string GetAccessory(BeatnikAccessories accessory) {
        return accessories[(int)accessory];
    }

    public void SetAccessory(BeatnikAccessories accessory, string accessoryName) {
        accessories[(int)accessory] = accessoryName;
    }

    public void ClearAccessories() {
        accessories = new string[5]; 
    }
    
    public void SetPersonality(string personality) {
        this.personality = personality;
    }

    public string GetPersonality() {
        return personality;
    }

    public string GetName() {
        return name;
    }

    public void SetName(string name) {
        this.name = name;
        cachedNameProfane = false;
        SaveData.Instance.DataDirtied(true);
    }

    public bool IsNameProfane() {
        if(cachedNameProfane)
            return nameProfane;
        // While the text data isn't ready the answer is false and nothing is cached, so a later
        // call checks again.
        if (!DataMgr.Instance.hasFinalized)
            return false;
        if (!TextDataMgr.Instance)
            return false;
        nameProfane = TextDataMgr.Instance.IsStringProfane(name);
        cachedNameProfane = true;
        return nameProfane;
    }

    /// <summary>
    /// Overrides the check with a known answer until the name changes.
    /// </summary>
    public void SetNameProfane(bool b) {
        nameProfane = b;
        cachedNameProfane = true;
    }

    public int GetLevel() {
        return level;
    }

    public void SetLevel(int level) {
        this.level = level;
        SaveData.Instance.DataDirtied(true);
    }

    public override void Save(BinaryWriter s) {
        SerializeInt(s, VERSION);
        SerializeStringArray(s, parts);
        SerializeStringFloatDict(s, sliderValues);
        SerializeString(s, palette);
        SerializeStringArray(s, accessories);
        SerializeString(s, personality);
        SerializeString(s, name);
        SerializeInt(s, level);
    }

    public override void Load(BinaryReader s) {
        int version = DeserializeInt(s);
        CheckVersion(version, 3, VERSION,"BeatnikPublicData");
        // The arrays take whatever length was saved, not the enum counts the constructors use.
        parts = DeserializeStringArray(s);
        sliderValues = DeserializeStringFloatDict(s);
        palette = DeserializeString(s);
        accessories = DeserializeStringArray(s);
        personality = DeserializeString(s);
        name = DeserializeString(s);
        // Version 3 data has no level and keeps the default of 1.
        if (version > 3) {
            level = DeserializeInt(s);
        }
    }
}
