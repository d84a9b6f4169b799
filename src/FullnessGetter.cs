/*
 * Provides the fullness meter's data. It reads the current beatnik's fullness and asks the petcare
 * manager whether the beatnik is hungry or gaining fullness. A tap sends the player to the kitchen
 * scene and reports under its own analytics event name.
 */
using UnityEngine;

public class FullnessGetter : PetcareGetter {
    public override float GetAttributeLevel()
    {
        return BeatnikMgr.Instance.currentBeatnik.GetBrain().GetFullness();
    }

    public override bool GetAttributeLow()
    {
        return PetcareMgr.Instance.GetActiveBeatnikHungry(false);
    }

    public override bool GetAttributeIncreasing()
    {
        return PetcareMgr.Instance.IsBeatnikGainingFullness();
    }

    public override void GoToScene()
    {
        BeatniksDebugMgr.Log("going to kitchen!");
        SceneMgr.Instance.GoToScene("kitchen");
    }

    public override string GetAnalyticsEventName()
    {
        return "fullness_meter_tapped";
    }
}
