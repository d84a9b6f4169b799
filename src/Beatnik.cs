/*
 * MonoBehaviour at the root of a beatnik character. It ties together the builder, brain,
 * conversation and animation components and holds the character's public and private data. SetData
 * swaps in both data objects and rebuilds the look. Randomize drives the builder in one batch to
 * choose parts, personality, palette and sliders. The snapshot methods store earlier looks in
 * private data and recreate them through BeatnikMgr. Whether the beatnik belongs to the player is
 * captured from a static flag when it wakes.
 */
using UnityEngine;
using System.Collections.Generic;

public class Beatnik : MonoBehaviour {
    [HideInInspector]
    public BeatnikBuilder builder;
    [HideInInspector]
    public BeatnikBrain brain;
    [HideInInspector]
    public BeatnikConversation conversation;
    [HideInInspector]
    public BeatnikAnimationController animationController;

    public Transform conversationBubbleParent;

    public Transform boneCogDFM;
    public Transform[] beatnikSpine;

    /// <summary>
    /// Read in Awake, so it must be set before the beatnik's object is instantiated for the new
    /// beatnik to count as the player's.
    /// </summary>
    public static bool CreatingPlayerBeatnik = false;

    void Awake() {
        // Creates any of the four components not already on the object.
        builder = gameObject.GetOrAddComponent<BeatnikBuilder>();
        brain = gameObject.GetOrAddComponent<BeatnikBrain>();
        conversation = gameObject.GetOrAddComponent<BeatnikConversation>();
        animationController = gameObject.GetOrAddComponent<BeatnikAnimationController>();

        isPlayerBeatnik = CreatingPlayerBeatnik;
    }

    void OnDestroy() {
    }

    BeatnikPublicData publicData = new BeatnikPublicData();
    BeatnikPrivateData privateData = new BeatnikPrivateData();

    public void SetData(BeatnikPublicData publicData, BeatnikPrivateData privateData) {
        this.publicData = publicData;
        
        // Makes sure a builder exists even if this runs before builder was assigned, so Rebuild
        // always has one.
        if (!builder) {
            builder = gameObject.GetOrAddComponent<BeatnikBuilder>();
        }

        this.privateData = privateData;

        // Both data objects are assigned before Rebuild, so the rebuild sees the new pair.
        builder.Rebuild();
    }
    
    public BeatnikPublicData GetPublicData() {
        return publicData;
    }

    public BeatnikPrivateData GetPrivateData() {
        return privateData;
    }

    public BeatnikBrain GetBrain() {
        if (!brain) {
            brain = gameObject.GetOrAddComponent<BeatnikBrain>();
        }

        return brain;
    }

    public BeatnikBuilder GetBuilder() {
        if (!builder) {
            builder = gameObject.GetOrAddComponent<BeatnikBuilder>();
        }

        return builder;
    }

    public void Randomize() {
        builder.StartBatch();

        for (int i = 0; i < (int)BeatnikParts.kNum; i++) {
            BeatnikParts part = (BeatnikParts)i;

            // The body is read again on every pass. Once the body part has been set in this loop,
            // later parts are filtered by the new body type.
            string bodyType = builder.GetPart(BeatnikParts.kBody);
            string[] compatibleParts = BeatnikDataMgr.Instance.GetCompatibleParts(part, bodyType);
            string newPartType = Utl.PickOne(compatibleParts);
            builder.SetPart(part, newPartType);

            // Personality follows the eye type chosen just above, through the "personality" tag in
            // the parts data.
            if (part == BeatnikParts.kEyes) {
                // assign personality based on eye type
                builder.GetComponent<BeatnikBrain>().SetPersonality(GetPersonalityForEyes(newPartType));
            }
        }

        string[] paletteNames = new string[BeatnikDataMgr.Instance.colorPalettes.Count];
        BeatnikDataMgr.Instance.colorPalettes.Keys.CopyTo(paletteNames, 0);
        builder.SetColorPalette(Utl.PickOne(paletteNames));

        foreach (KeyValuePair<string, BeatnikSlider> p in BeatnikDataMgr.Instance.sliders) {
            string name = p.Key;
            // Each slider gets a random value between 0 and 1.
            builder.SetSliderValue(name, Random.Range(0f, 1f));
        }

        builder.EndBatch(true);
    }

    private string GetPersonalityForEyes(string eyes) {
        var partsFile = BeatnikDataMgr.Instance.partsArr;
        var eyeArr = partsFile.GetArrayWithTag(BeatnikDataMgr.Instance.partTags[BeatnikParts.kEyes]);
        // Starts at 1 to skip the category tag in node 0. An eye type with no match logs a message
        // and returns an empty personality.
        for (int i = 1; i < eyeArr.GetNumNodes(); i++) {
            var eyeTypeArr = eyeArr.GetArray(i);
            var eyeType = eyeTypeArr.GetString(0);

            if (eyeType == eyes) {
                return eyeTypeArr.GetTaggedString("personality");
            }
        }

        BeatniksDebugMgr.Log("Couldn't find personality for eyes " + eyes);
        return string.Empty;
    }
    
    public BeatnikConversationTriggers GetConversationTriggers() {
        return GetComponent<BeatnikConversationTriggers>();
    }

    public void TakeSnapshot(BeatnikParts part) {
        privateData.SetEvolutionSnapshot(part, publicData);
    }

    public Beatnik GetFromSnapshot(BeatnikParts part, bool removeClothes = false) {
        // When no snapshot is stored for the part, the result is null and no beatnik is created.
        BeatnikPublicData data = privateData.GetEvolutionSnapshot(part);
        if (data == null) {
            return null;
        }

        if (removeClothes) {
            data.ClearAccessories();
        }

        // The result is a separate beatnik that BeatnikMgr builds from the snapshot's public data.
        return BeatnikMgr.Instance.CreateNewBeatnikWithPublicData(data);
    }

    public void ClearSnapshot(BeatnikParts part) {
        privateData.ClearEvolutionSnapshot(part);
    }

    public bool IsActiveBeatnik() {
        if (BeatnikMgr.Instance == null) {
            return false;
        }

        // Returns false when no BeatnikMgr exists.
        return BeatnikMgr.Instance.currentBeatnik == this;
    }

    bool isPlayerBeatnik = false;
    public bool IsPlayerBeatnik() {
        return isPlayerBeatnik;
    }

    public void SetPlayerBeatnik() {
        isPlayerBeatnik = true;
    }

    public float GetBeatnikHeight() {
        // compute height
        float height = (transform.position - beatnikSpine[0].position).magnitude;
        for (int i = 0; i < beatnikSpine.Length - 1; i++) {
            height += (beatnikSpine[i].position - beatnikSpine[i + 1].position).magnitude;
        }

        return height;
    }
}
