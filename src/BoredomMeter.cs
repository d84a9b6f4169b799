/*
 * Mirrors the current beatnik's happiness onto a slider every frame.
 */
using UnityEngine;

public class BoredomMeter : MonoBehaviour {
	private UISlider uiSlider;
	
	public GameObject buffIcon;
	public GameObject buffGlow;
	public UILabel buffLabel;

	void Start()
	{
		uiSlider = GetComponent<UISlider>();
	}

	void Update()
	{
		if (BeatnikMgr.Instance && BeatnikMgr.Instance.currentBeatnik) {
			// The 0.03 lower bound keeps a sliver visible, so happiness 0 shows 0.03 and 1.5 shows
			// 1.
			uiSlider.value = Mathf.Clamp(BeatnikMgr.Instance.currentBeatnik.GetBrain().GetHappiness(), 0.03f, 1.0f);
		}
	}
}
