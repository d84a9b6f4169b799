/*
 * Builds the arcade HUD through HUDMgr and switches off the city's arcade blinger when the scene
 * starts.
 */
using UnityEngine;

public class Arcade : MonoBehaviour {
	public GameObject arcadeHUD;
	// Use this for initialization
	void Start () {
		HUDMgr.Instance.CreateSceneUI(arcadeHUD);
		CityNewBlinger.SetBlinger(CityNewBlinger.BlingerType.kArcade, false);
	}
}
