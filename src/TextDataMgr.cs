/*
 * Singleton that maps text tokens to strings loaded from the tokens data file, rebuilding the map
 * whenever DataMgr reports updated data. It also keeps the current beatnik's name color as an
 * inline color tag, refreshed when the current beatnik changes. GetProcessedString uses that tag
 * to substitute the beatnik name at each @name and optionally color it. IsStringProfane checks
 * user text against regex patterns from the profanity data file. Instance is set in Awake, but
 * tokens load in Start, so lookups before Start find an empty map.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using System.Text.RegularExpressions;

public class TextDataMgr : MonoBehaviour {

    Dictionary<string, DataNode> tokenToDataNode = new Dictionary<string, DataNode>();
    string beatnikNameColorHex;

    public bool debugTokens = false;
    public bool debugTextTokenComponent = false;

    public static TextDataMgr Instance { get; private set; }
    void Awake()
    {
        Instance = this;
    }

    void Start() {
        LoadConfig();
        if (DataMgr.Instance != null) {
            DataMgr.Instance.OnDataUpdated += Instance_OnDataUpdated;
        }
        if (BeatnikMgr.Instance != null) {
            BeatnikMgr.Instance.OnCurrentBeatnikChanged += Instance_OnCurrentBeatnikChanged;
        }
        UpdateNameColor();
    }
    void Instance_OnCurrentBeatnikChanged (object sender, BeatnikMgr.BeatnikArgs args)
    {
        UpdateNameColor();
    }
    void UpdateNameColor()
    {
        Color nameColor;
        // Falls back to black when there is no beatnik or its palette has no text color entry.
        if(BeatnikMgr.Instance == null || !BeatnikMgr.Instance.currentBeatnik) {
            nameColor = Color.black;
        } else {
            if(!BeatnikDataMgr.Instance.paletteTextColor.TryGetValue(BeatnikMgr.Instance.currentBeatnik.GetBuilder().GetColorPalette(), out nameColor)) {
                nameColor = Color.black;
            }
        }
        // Each channel is truncated to a byte: r 1, g 0.5, b 0 gives FF, 7F and 00, and the tag
        // [FF7F00].
        string rHex = ((int)(nameColor.r * 255)).ToString("X2");
        string gHex = ((int)(nameColor.g * 255)).ToString("X2");
        string bHex = ((int)(nameColor.b * 255)).ToString("X2");
        beatnikNameColorHex = "[" + rHex + gHex + bHex + "]";
    }
    void OnDestroy() {
        if (DataMgr.Instance != null) {
            DataMgr.Instance.OnDataUpdated -= Instance_OnDataUpdated;
        }
        if (BeatnikMgr.Instance != null) {
            BeatnikMgr.Instance.OnCurrentBeatnikChanged -= Instance_OnCurrentBeatnikChanged;
        }
    }

    void Instance_OnDataUpdated(object sender, EventArgs e) {
        LoadConfig();
    }

    void LoadConfig() {
        var fileArray = DataMgr.Instance.GetFileArray("tokens");
        // The map is cleared first so tokens removed from the data disappear on reload. Each row
        // holds the token at node 0 and its text at node 1, and a repeated token keeps the later
        // row.
        tokenToDataNode.Clear();
        for (int i = 0; i < fileArray.GetNumNodes(); i++) {
            var arr = fileArray.GetArray(i);
            tokenToDataNode[arr.GetString(0)] = arr.GetNode(1);
        }
    }

    public string GetString(string token) {
        // Null or empty input gives an empty string; an unknown token is logged and returned
        // unchanged so it shows on screen.
        if (String.IsNullOrEmpty(token)) {
            return string.Empty;
        }
        DataNode node;
        if (!tokenToDataNode.TryGetValue(token, out node)) {
            BeatniksDebugMgr.LogError("Invalid token requested: " + token);
            return token;
        }
        return node.String();
    }

    public string GetProcessedString(string token, bool colorName = false, Color originalColor = new Color()) {
        string str = GetString(token);
        // With no current beatnik the name is @name itself, so the replacement leaves the
        // placeholder in place.
        string beatnikName = BeatnikMgr.Instance.currentBeatnik ? BeatnikMgr.Instance.currentBeatnik.GetBrain().GetName() : "@name";
        if (colorName) {
            string origColorHex = "[";
            origColorHex += ((int)(originalColor.r * 255)).ToString("X2");
            origColorHex += ((int)(originalColor.g * 255)).ToString("X2");
            origColorHex += ((int)(originalColor.b * 255)).ToString("X2");
            origColorHex += "]";


            // The name is wrapped in the beatnik color and closed with [-], while the whole string
            // opens with the caller's color so the text around the name keeps it.
            beatnikName = beatnikNameColorHex + beatnikName + "[-]";
            str = origColorHex + str;
        }
        return str.Replace("@name", beatnikName);
    }

    public string GetBeatnikNameColor() {
        return beatnikNameColorHex;
    }

    public bool HasString(string token) {
        return tokenToDataNode.ContainsKey(token);
    }

    public int NumTokens() {
        return tokenToDataNode.Keys.Count;
    }

    public string GetToken(int idx) {
        int i = 0;
        // Walks the keys until reaching the idx-th one, so a lookup costs up to NumTokens steps
        // and an out-of-range index returns null.
        foreach (var item in tokenToDataNode.Keys) {
            if (i == idx) {
                return item;
            }
            ++i;
        }
        return null;
    }

    public bool IsStringProfane(string s)
    {

        // The input is normalized before matching. Zeros become o before digits are stripped, so
        // B0-b 1 turns into bob.
        DataArray profanityArray = DataMgr.Instance.GetFileArray("profanity");

        // Replace '0' with 'o'
        s = s.Replace('0', 'o');

        // Convert to lower case
        s = s.ToLower();

        // Remove spaces, digits and dashes
        s = Regex.Replace(s, @"[ \d-]", string.Empty);

        // For each line in the file
        for (int i = 0; i < profanityArray.GetNumNodes(); ++i)
        {

            // Each entry is a regex matched anywhere in the normalized text. Empty entries are
            // skipped because an empty pattern matches every string.
            string profanity = profanityArray.GetString(i);

            if(profanity == null || profanity.Length == 0)
            {
                continue;
            }

            // Try to match the regex
            if (Regex.IsMatch(s, profanity))
            {
                BeatniksDebugMgr.Log(s + " matched regex " + profanity + " at index " + i);
                return true;
            }
        }
        return false;
    }
}
