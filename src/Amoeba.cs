/*
 * Drives the look of an amoeba creature from data tables: its eyes, pupils, mouth, body texture
 * and a three-colour palette. Start puts it in its base state, and callers then change one
 * category at a time. ChangePart plays a poof and sparkle effect and swaps the part 0.15 seconds
 * later, while ChangePartImmediately swaps it at once. Part names map to texture names through
 * tagged arrays held by BeatnikDataMgr, and textures come from the "character" group of
 * OTAAssetMgr.
 */
using UnityEngine;
using System.Collections;

public class Amoeba : MonoBehaviour
{
    public Renderer baseEye;
    public Renderer leftEye;
    public Renderer rightEye;
    public Renderer basePupil;
    public Renderer leftPupil;
    public Renderer rightPupil;
    public Renderer body;
    public Renderer mouth;
    /// <summary>
    /// Renderers that ApplyPalette tints with the _Primary, _Secondary and _Tertiary colours; every
    /// entry must be non-null, since each one's material is written.
    /// </summary>
    public Renderer[] parts;

    public ParticleSystem poof;
    public ParticleSystem sparkle;

    void Start()
    {
        baseEye.enabled = true;
        basePupil.enabled = true;

        leftEye.enabled = false;
        leftPupil.enabled = false;

        rightEye.enabled = false;
        rightPupil.enabled = false;

        SetBaseColor();
        SetBasePersonality();
        SetBaseShape();

        // SetBaseColor above has already applied the default palette; this applies it again only
        // when the data manager exists.
        if (BeatnikDataMgr.Instance != null)
        {
            DataArray amoebaConfigArr = BeatnikDataMgr.Instance.configArr.GetArrayWithTag("amoeba");
            DataArray paletteArr = amoebaConfigArr.GetArrayWithTag("default_palette");
            ApplyPalette(BeatnikDataMgr.Instance.GetPaletteFromArray(paletteArr));
        }
    }

    void Update()
    {

    }


    public void SetBasePersonality()
    {
        baseEye.enabled = true;
        basePupil.enabled = true;

        leftEye.enabled = false;
        leftPupil.enabled = false;

        rightEye.enabled = false;
        rightPupil.enabled = false;

        Texture2D mouthTexture = GetTexture("mouth_amoeba_generic");
        mouth.material.SetTexture("_MainTex", mouthTexture);
    }

    public void ChangePart(BeatnikCreator.Category part, string partName)
    {
        StartCoroutine(ChangePartCoroutine(part, partName));
    }

    /// <summary>
    /// The 0.15 second wait lets the poof and sparkle start before the new part appears.
    /// </summary>
    IEnumerator ChangePartCoroutine(BeatnikCreator.Category part, string partName)
    {
        PlayChangeEffect();
        yield return new WaitForSeconds(.15f);
        ChangePartImmediately(part, partName);
    }

    public void ChangePartImmediately(BeatnikCreator.Category part, string partName)
    {
        // Category values other than these three fall through and change nothing, and an empty
        // partName restores that category's base look.
        switch (part)
        {
            case BeatnikCreator.Category.kPersonality:
                SetPersonality(partName);
                break;
            case BeatnikCreator.Category.kColor:
                SetColor(partName);
                break;
            case BeatnikCreator.Category.kBody:
                SetShape(partName);
                break;
        }
    }

    public void PlayChangeEffect()
    {
        poof.Play();
        poof.GetComponent<AudioSource>().Play();
        sparkle.Play();
    }

    public void SetPersonality(string personality)
    {
        // An empty name means no personality, so the single base eye and pupil come back with the
        // generic mouth.
        if (personality == string.Empty)
        {
            SetBasePersonality();
            return;
        }

        // Eye textures are read from amoeba, then eyes, then the personality tag, with separate
        // left and right names; the mouth texture comes from the sibling mouth array, tagged by
        // the same personality name.
        DataArray petPartsArr = BeatnikDataMgr.Instance.partsArr.GetArrayWithTag("amoeba");
        DataArray eyesArr = petPartsArr.GetArrayWithTag("eyes");
        DataArray personalityEyeArr = eyesArr.GetArrayWithTag(personality);

        string leftTexName = personalityEyeArr.GetTaggedString("left");
        string rightTexName = personalityEyeArr.GetTaggedString("right");

        Texture2D leftTexture = GetTexture(leftTexName);
        Texture2D rightTexture = GetTexture(rightTexName);

        leftEye.material.SetTexture("_MainTex", leftTexture);
        rightEye.material.SetTexture("_MainTex", rightTexture);

        // Personalities use the split left and right eyes, so the combined base eye and pupil are
        // hidden while they show.
        baseEye.enabled = false;
        basePupil.enabled = false;

        leftEye.enabled = true;
        leftPupil.enabled = true;

        rightEye.enabled = true;
        rightPupil.enabled = true;

        DataArray mouthArr = petPartsArr.GetArrayWithTag("mouth");
        string mouthTexName = mouthArr.GetTaggedString(personality);
       
        Texture2D mouthTexture = GetTexture(mouthTexName);
        mouth.material.SetTexture("_MainTex", mouthTexture);

    }

    public void SetBaseColor()
    {
        DataArray amoebaConfigArr = BeatnikDataMgr.Instance.configArr.GetArrayWithTag("amoeba");
        DataArray paletteArr = amoebaConfigArr.GetArrayWithTag("default_palette");
        ApplyPalette(BeatnikDataMgr.Instance.GetPaletteFromArray(paletteArr));
    }

    public void SetColor(string color)
    {
        if (color == string.Empty)
        {
            SetBaseColor();
            return;
        }

        // A named colour indexes colorPalettes directly, so the name must be a key there.
        BeatnikColorPalette palette = BeatnikDataMgr.Instance.colorPalettes[color];
        ApplyPalette(palette);
    }

    public void SetBaseShape()
    {
        Texture2D bodyTexture = GetTexture("amoeba_base");
        body.material.SetTexture("_MainTex", bodyTexture);
    }

    public void SetShape(string shape)
    {
        if (shape == string.Empty)
        {
            SetBaseShape();
            return;
        }

        DataArray petPartsArr = BeatnikDataMgr.Instance.partsArr.GetArrayWithTag("amoeba");
        DataArray bodyArr = petPartsArr.GetArrayWithTag("body");

        string bodyTexName = bodyArr.GetTaggedString(shape);

        Texture2D bodyTexture = GetTexture(bodyTexName);
        body.material.SetTexture("_MainTex", bodyTexture);
    }

    void ApplyPalette(BeatnikColorPalette palette)
    {
        for (int i = 0; i < parts.Length; ++i)
        {
            Renderer rend = parts[i];
            rend.material.SetColor("_Primary", palette.primary);
            rend.material.SetColor("_Secondary", palette.secondary);
            rend.material.SetColor("_Tertiary", palette.tertiary);
        }
    }

    /// <summary>
    /// Returns null without logging while OTAAssetMgr is still loading; once loading is done, a
    /// missing texture is logged and null is still returned to the caller, which passes it on to
    /// SetTexture.
    /// </summary>
    Texture2D GetTexture(string name)
    {
        if (OTAAssetMgr.Instance.IsDone())
        {
            Texture2D tex = OTAAssetMgr.Instance.GetAsset<Texture2D>("character", name);
            if (tex == null)
            {
                BeatniksDebugMgr.Log("Unable to find texture " + name);
            }
            return tex;
        }
        return null;
    }
}
