/*
 * A touchable tile in the evolution machine that shows one body part's texture, tinted with the
 * current beatnik's color palette. Confirming a touch highlights the tile, reports its tileNumber
 * to the owning machine, sets that part as the machine's preview and plays a beep. ZoomIn moves
 * the tile toward the camera and back, and records in local save data that this tile's preview was
 * viewed. The machine field has to be assigned before a touch is confirmed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EvolutionMachineTile : Touchable
{
    public BeatnikParts partType;
    public string partName;
    public Transform previewTrans;
    public int tileNumber;
    
    public GameObject partRenderer;
    public GameObject selected;
    public GameObject starBurst;
    public AudioSource evolutionBeep;
    
    [HideInInspector]
    public EvolutionMachine machine;
    
    public override void Start()
    {
        // The palette key is used to index the palette dictionary, so it has to be a key there.
        // The three colors go into the shader's _Primary, _Secondary and _Tertiary slots.
        string currentPaletteKey = BeatnikMgr.Instance.currentBeatnik.GetBuilder().GetColorPalette();
        BeatnikColorPalette currentPalette = BeatnikDataMgr.Instance.colorPalettes[currentPaletteKey];
        partRenderer.renderer.material.SetColor("_Primary", currentPalette.primary);
        partRenderer.renderer.material.SetColor("_Secondary", currentPalette.secondary);
        partRenderer.renderer.material.SetColor("_Tertiary", currentPalette.tertiary);
        
        base.Start();
        
        // The "evo_zoomed_in" flag is reset only after save data has finished loading.
        if(SaveData.Instance && SaveData.Instance.hasLoaded)
        {
            SaveData.Instance.GetPrivateData().GetLocalData().SetValue("evo_zoomed_in", false);
        }
    }
    
    public void Selected(bool setting){
        selected.gameObject.SetActive(setting);
    }
    
    public void SetStarburst(bool setting){
        starBurst.gameObject.SetActive(setting);
    }
    
    public void GenerateIcon()
    {
        partRenderer.renderer.material.SetTexture("_MainTex", BeatnikBuilder.GetTexture(partType, partName));
    }
    
    public void GenerateHeadsideIcon()
    {
        // Headside textures are found under headside, then partName, then textures, and the "left"
        // entry is the one shown.
        string resourceName = BeatnikDataMgr.Instance.partsArr.GetArrayWithTag("headside")
            .GetArrayWithTag(partName)
            .GetArrayWithTag("textures")
            .GetTaggedString("left");
        
        partRenderer.renderer.material.SetTexture("_MainTex", BeatnikBuilder.GetTexture(partType, resourceName));
    }
    
    protected override void OnTouchStart()
    {
    }
    
    protected override void OnTouchCancel()
    {
    }
    
    protected override void OnTouchConfirm()
    {
        Selected(true);
        machine.TilePreviewSelected(tileNumber);
        machine.SetPreviewPart(partName);
        evolutionBeep.Play();
    }
    
    public void ZoomIn()
    {
        StartCoroutine(ZoomIn(false));
    }
    
    private IEnumerator ZoomIn(bool zoomOutWhenFinished)
    {
        Vector3 originalPos = transform.position;
        Vector3 originalScale = transform.localScale;
        // Over half a second the tile moves to world position (0,0,-5) and triples its scale, then
        // it returns over another half second.
        Vector3 targetPos = new Vector3(0, 0, -5);
        Vector3 targetScale = new Vector3(3,3,3);
        float timer = 0;
        while(timer < .5f)
        {
            yield return new WaitForEndOfFrame();
            
            // timer/.5f runs from 0 toward 1, so at timer 0.25 the tile is halfway. The loop
            // checks the timer before adding deltaTime, so the last lerp stays below 1, and the
            // exact target is set after the loop.
            transform.position = Vector3.Lerp(originalPos, targetPos, timer/.5f);
            transform.localScale = Vector3.Lerp(originalScale, targetScale, timer/.5f);
            timer += Time.deltaTime;
        }
        
        // The viewed flag for this tile number is written once at full zoom and again after the
        // tile has returned.
        SaveData.Instance.GetPrivateData().GetLocalData().SetValue("evo_viewed_preview" + tileNumber, true);
        
        transform.position = targetPos;
        transform.localScale = targetScale;
        
        StartCoroutine("WaitThenZoomOut");
        StopCoroutine("WaitThenZoomOut");
        
        timer = 0;
        while(timer < .5f)
        {
            yield return new WaitForEndOfFrame();
            
            transform.position = Vector3.Lerp(targetPos, originalPos, timer/.5f);
            transform.localScale = Vector3.Lerp(targetScale, originalScale, timer/.5f);
            timer += Time.deltaTime;
        }
        
        transform.position = originalPos;
        transform.localScale = originalScale;
        
        SaveData.Instance.GetPrivateData().GetLocalData().SetValue("evo_viewed_preview" + tileNumber, true);
    }
}
