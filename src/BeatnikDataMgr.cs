/*
 * Builds lookup tables for Beatnik body parts, sliders, color palettes, personalities, body types,
 * accessories and facial expressions from the data files DataMgr provides, and answers queries
 * about which part and accessory names exist. LoadConfig reads four file arrays, rebuilds every
 * table from scratch, then calls Outfit.Initialize. It runs from Start when DataMgr has already
 * finalized, and again on each OnDataUpdated event. GetCompatibleParts, GetAccessories and
 * Validate read those tables through the static Instance, so LoadConfig must have run first.
 * Validate is an editor check that every listed part texture loads from Resources.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs in edit mode too, so Awake sets Instance in the editor and the inspector button below can
/// reach Validate.
/// </summary>
[ExecuteInEditMode]
public class BeatnikDataMgr : MonoBehaviour {

    public DataArray configArr;
    public DataArray partsArr;
    public DataArray accessoriesArr;
    public DataArray brainArr;
    /// <summary>
    /// partTags and tagToParts are filled together from the same part_data entries, so each tag
    /// maps back to its part; if two parts share a tag, the later one wins in tagToParts.
    /// </summary>
    public Dictionary<BeatnikParts, string> partTags;
    public Dictionary<string, BeatnikParts> tagToParts;
    /// <summary>
    /// For each part, maps the first string of each mesh entry to its second; a repeated first
    /// string within one part makes Dictionary.Add throw.
    /// </summary>
    public Dictionary<BeatnikParts, Dictionary<string, string>> partMeshes;
    public Dictionary<BeatnikParts, string> partDirectories;
    public Dictionary<string, BeatnikSlider> sliders;
    public Dictionary<string, BeatnikColorPalette> colorPalettes;
    public Dictionary<string, Color> paletteTextColor;
    public Dictionary<BeatnikAccessories, string> accessoryTags;
    public Dictionary<string, BeatnikAccessories> tagToAccessory;
    public Dictionary<BeatnikAccessories, string> accessoryDirectories;
    public Dictionary<int, string> expressions;
    /// <summary>
    /// Set only from the kBody entry of part_data; if no such entry exists, the previous values
    /// stay.
    /// </summary>
    [HideInInspector] public string bodyTypeAnim;
    [HideInInspector] public int bodyTypeLayer;
    [HideInInspector] public List<string> personalities;
    [HideInInspector] public List<string> bodyTypes;

    [ScriptButton("Validate parts", "ValidateButton")]
    public int createButton;

    public void ValidateButton(string propPath) {
        Validate();
    }

    public static BeatnikDataMgr Instance { get; private set; }

    private void Awake() {
        Instance = this;
    }

    // Use this for initialization
    void Start () {
        // If DataMgr finished before this Start, load now; otherwise the subscription below loads
        // once the data arrives. Both paths can run, which just rebuilds the tables again.
        if (DataMgr.Instance.hasFinalized) {
            LoadConfig();
        }
        DataMgr.Instance.OnDataUpdated += Instance_OnDataUpdated;
    }

    void OnDestroy(){
        // DataMgr may already be gone during teardown, so only unsubscribe while it still exists.
        if (DataMgr.Instance != null) {
            DataMgr.Instance.OnDataUpdated -= Instance_OnDataUpdated; 
        }
    }

    private void Instance_OnDataUpdated(object sender, System.EventArgs e) {
        LoadConfig();
    }

    void LoadConfig() {
        configArr = DataMgr.Instance.GetFileArray("body_config");
        partsArr = DataMgr.Instance.GetFileArray("body_parts");
        brainArr = DataMgr.Instance.GetFileArray("brain_config");
        // A local named accessoriesArr is declared further down and shadows this field, so the
        // field is written through this.
        this.accessoriesArr = DataMgr.Instance.GetFileArray("accessories");

        DataArray dataArr = configArr.GetArrayWithTag("part_data");
        partTags = new Dictionary<BeatnikParts, string>();
        tagToParts = new Dictionary<string, BeatnikParts>();
        partMeshes = new Dictionary<BeatnikParts, Dictionary<string, string>>();
        partDirectories = new Dictionary<BeatnikParts, string>();
        // Entries are read from node 1 on, skipping node 0, here and in every loop below. Each
        // entry's node 0 is cast straight to BeatnikParts, so the file's integers must match the
        // enum's values.
        for (int i = 1; i < dataArr.GetNumNodes(); i++) {
            DataArray infoArr = dataArr.GetArray(i);
            BeatnikParts part = (BeatnikParts)infoArr.GetInt(0);
            partMeshes[part] = new Dictionary<string, string>();
            string tag = infoArr.GetTaggedString("tag");
            partTags[part] = tag;
            tagToParts[tag] = part;
            DataArray meshArr = infoArr.GetArrayWithTag("meshes");
            for (int j = 1; j < meshArr.GetNumNodes(); j++) {
                partMeshes[part].Add(meshArr.GetArray(j).GetString(0), meshArr.GetArray(j).GetString(1));
            }
            string directory = infoArr.GetTaggedString("directory");
            partDirectories[part] = directory;
            if (part == BeatnikParts.kBody) {
                bodyTypeAnim = infoArr.GetTaggedString("anim");
                bodyTypeLayer = infoArr.GetTaggedInt("layer");
            }
        }

        // Sliders are keyed by the name in node 0 of each entry; a repeated name keeps the last
        // anim and layer.
        DataArray slidersArr = configArr.GetArrayWithTag("sliders");
        sliders = new Dictionary<string, BeatnikSlider>();
        for (int i = 1; i < slidersArr.GetNumNodes(); i++) {
            DataArray infoArr = slidersArr.GetArray(i);
            string slider = infoArr.GetString(0);
            string anim = infoArr.GetTaggedString("anim");
            int layer = infoArr.GetTaggedInt("layer");
            sliders[slider] = new BeatnikSlider(anim, layer);
        }

        DataArray palettesArr = configArr.GetArrayWithTag("palettes");
        colorPalettes = new Dictionary<string, BeatnikColorPalette>();
        paletteTextColor = new Dictionary<string, Color>();
        for (int i = 1; i < palettesArr.GetNumNodes(); i ++) {
            DataArray dArr = palettesArr.GetArray(i);
            string name = dArr.GetString(0);
            colorPalettes[name] = GetPaletteFromArray(dArr.GetArrayWithTag("colors"));
            // Each palette pairs three colors with one text color, both stored under the palette's
            // name from node 0.
            paletteTextColor[name] = GetColorFromArray(dArr.GetTaggedArray("text"));
        }

        // Personalities come from brain_config and are a flat list of strings rather than
        // sub-arrays.
        DataArray personalityArr = brainArr.GetArrayWithTag("personalities");
        personalities = new List<string>();
        for (int i = 1; i < personalityArr.GetNumNodes(); i++) {
            string name = personalityArr.GetString(i);
            personalities.Add(name);
        }

        // Body types come from the body_parts file, not body_config: the first string of each
        // entry under the body tag, in file order.
        DataArray bodyArr = partsArr.GetArrayWithTag("body");
        bodyTypes = new List<string>();
        for (int i = 1; i < bodyArr.GetNumNodes(); i++) {
            bodyTypes.Add(bodyArr.GetArray(i).GetString(0));
        }

        DataArray accessoriesArr = configArr.GetArrayWithTag("accessory_data");
        accessoryTags = new Dictionary<BeatnikAccessories, string>();
        tagToAccessory = new Dictionary<string, BeatnikAccessories>();
        accessoryDirectories = new Dictionary<BeatnikAccessories, string>();
        // This loop reads the local accessory_data array from body_config, not the accessories
        // file held in the field.
        for (int i = 1; i < accessoriesArr.GetNumNodes(); i++) {
            DataArray infoArr = accessoriesArr.GetArray(i);
            BeatnikAccessories accessory = (BeatnikAccessories)infoArr.GetInt(0);
            string tag = infoArr.GetTaggedString("tag");
            accessoryTags[accessory] = tag;
            tagToAccessory[tag] = accessory;
            string directory = infoArr.GetTaggedString("directory");
            accessoryDirectories[accessory] = directory;
        }

        DataArray expressionsArr = configArr.GetArrayWithTag("expressions");
        expressions = new Dictionary<int, string>();
        // Maps expression index to name; a repeated index keeps the last name.
        for (int i = 1; i < expressionsArr.GetNumNodes(); i++) {
            int idx = expressionsArr.GetArray(i).GetInt(0);
            string expression = expressionsArr.GetArray(i).GetString(1);
            expressions[idx] = expression;
        }

        // Runs only after every table above has been rebuilt.
        Outfit.Initialize();
    }

    /// <summary>
    /// Walks each part from 0 up to kNumBodyParts, looks up its directory (a part with no part_data
    /// entry makes the dictionary lookup throw) and tries to load each compatible name as a
    /// Texture2D from Character/Bodyparts/&lt;directory&gt;/&lt;name&gt; under Resources. Each miss
    /// is logged and makes the result false, but the scan goes on so that all misses get reported.
    /// </summary>
    public bool Validate() {
        bool success = true;
        for (int i = 0; i < (int)BeatnikParts.kNumBodyParts; i++) {
            BeatnikParts part = (BeatnikParts)i;
            // baseBody is left empty, so only entries whose exclude list contains an empty string
            // are dropped.
            string[] parts = GetCompatibleParts(part);
            foreach (string p in parts) {
                string path = "Character/Bodyparts/" + partDirectories[part] + "/" + p;
                Object asset = Resources.Load(path, typeof(Texture2D));
                if (asset == null) {
                    global::BeatniksDebugMgr.Log("Part " + part + " could not be found at " + path);
                    success = false;
                }else {
                    // Each found texture is unloaded right after the check so the scan doesn't
                    // keep them all loaded.
                    Resources.UnloadAsset(asset);
                }
            }
        }
        if (success) {
            global::BeatniksDebugMgr.Log("No problems found!");
        }
        return success;
    }

    /// <summary>
    /// Gets a list of parts that can go with a given body type
    /// </summary>
    /// <returns>The parts.</returns>
    /// <param name="part">What part this is getting parts for.</param>
    /// <param name="baseBody">The body type this part is being paired with.</param>
    public string[] GetCompatibleParts(BeatnikParts part, string baseBody="") {
        // Looks up the part's tag in partTags, then scans that tagged array in body_parts; an
        // entry is kept unless its optional exclude list names baseBody. Example: an entry whose
        // exclude list holds slim is dropped for baseBody slim but kept for round. A missing
        // tagged array gives an empty result.
        List<string> parts = new List<string>();
        DataArray dataArr = Instance.partsArr.GetArrayWithTag(Instance.partTags[part]);
        if (dataArr != null) {
            for (int i = 1; i < dataArr.GetNumNodes(); i++) {
                DataArray infoArr = dataArr.GetArray(i);
                string name = infoArr.GetString(0);

                DataArray excludesArr = infoArr.GetArrayWithTag("exclude");
                bool excluded = false;
                if (excludesArr != null) {
                    for (int j = 1; j < excludesArr.GetNumNodes(); j++) {
                        // Plain == comparison, so the match is exact and case-sensitive.
                        if (excludesArr.GetString(j) == baseBody) {
                            excluded = true;
                            break;
                        }
                    }
                }

                if (!excluded) { 
                    parts.Add(name);
                }
            }
        }
        return parts.ToArray();
    }

    /// <summary>
    /// Same lookup as GetCompatibleParts, but over the accessories file and accessoryTags with no
    /// exclude filtering; each entry's first string is returned in file order.
    /// </summary>
    public string[] GetAccessories(BeatnikAccessories accessory) {
        List<string> accessories = new List<string>();
        DataArray dataArr = Instance.accessoriesArr.GetArrayWithTag(Instance.accessoryTags[accessory]);
        if (dataArr != null) {
             for (int i = 1; i < dataArr.GetNumNodes(); i++) {
                 DataArray infoArr = dataArr.GetArray(i);
                 string name = infoArr.GetString(0);
 
                 accessories.Add(name);
             }
         }
        return accessories.ToArray();
    }

    /// <summary>
    /// Reads exactly nodes 1 to 3 of arr as the three colors, in order; any further nodes are
    /// ignored.
    /// </summary>
    public BeatnikColorPalette GetPaletteFromArray(DataArray arr) {
        Color[] colors = new Color[3];
        for(int i = 0; i < 3; i++) {
            DataArray dArr = arr.GetArray(i+1);
            colors[i] = GetColorFromArray(dArr);
        }
        return new BeatnikColorPalette(colors[0], colors[1], colors[2]);
    }

    /// <summary>
    /// Scales three 0–255 integers to Unity's 0–1 range with alpha left at 1; e.g. 255, 128, 0
    /// gives (1, about 0.502, 0). Nothing is clamped, so 510 would give 2.
    /// </summary>
    public Color GetColorFromArray(DataArray arr) {
        int r = arr.GetInt(0);
        int g = arr.GetInt(1);
        int b = arr.GetInt(2);

        return new Color(r/255f, g/255f, b/255f);
    }

            
}
