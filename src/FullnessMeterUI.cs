/*
 * Shows the current beatnik's fullness on a slider each frame, clamped to 0.03 to 1 so an empty
 * meter still shows a sliver, and offers a shortcut to the kitchen scene.
 */
using UnityEngine;

public class FullnessMeterUI : MonoBehaviour
{
    public UISlider uiSlider;
    
    void Update()
    {
        if (BeatnikMgr.Instance && BeatnikMgr.Instance.currentBeatnik) {
            uiSlider.value = Mathf.Clamp(BeatnikMgr.Instance.currentBeatnik.GetBrain().GetFullness(), 0.03f, 1.0f);
        }
    }

    public void GoToKitchen()
    {
        BeatniksDebugMgr.Log("going to kitchen!");
        SceneMgr.Instance.GoToScene("kitchen");
    }
}
