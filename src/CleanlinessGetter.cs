/*
 * Provides the cleanliness meter's data. It reads the current beatnik's cleanliness and asks the
 * petcare manager whether the beatnik is dirty or gaining cleanliness. A tap sends the player to
 * the bathroom scene and reports under its own analytics event name.
 */
using UnityEngine;

public class CleanlinessGetter : PetcareGetter {
    public override float GetAttributeLevel()
    {
        return BeatnikMgr.Instance.currentBeatnik.GetBrain().GetCleanliness();
    }

    public override bool GetAttributeLow()
    {
        return PetcareMgr.Instance.GetActiveBeatnikDirty(false);
    }

    public override bool GetAttributeIncreasing()
    {
        return PetcareMgr.Instance.IsBeatnikGainingCleanliness();
    }

    public override void GoToScene()
    {
        BeatniksDebugMgr.Log("going to bathroom!");
        SceneMgr.Instance.GoToScene("bathroom");
    }

    public override string GetAnalyticsEventName()
    {
        return "cleanliness_meter_tapped";
    }
}
