/*
 * Looks up the current beatnik's colour palette by its path and writes its primary, secondary and
 * tertiary colours into each listed material.
 */
using UnityEngine;

public class PlayerBeatNikShader : MonoBehaviour
{
	public Material[] materialsToShade;
	
	private void Start () 
	{
        string cPalettePath = BeatnikMgr.Instance.currentBeatnik.GetBuilder().GetColorPalette();
		BeatnikColorPalette col = BeatnikDataMgr.Instance.colorPalettes[cPalettePath];
		
		for (int i = 0; i < materialsToShade.Length; i++) {
			materialsToShade[i].SetColor("_Primary", col.primary);
			materialsToShade[i].SetColor("_Secondary", col.secondary);
			materialsToShade[i].SetColor("_Tertiary", col.tertiary);
		}
	}
}
