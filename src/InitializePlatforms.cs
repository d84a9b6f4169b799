/*
 * At start, sets 30 frames per second and stops screen sleep (-1 is SleepTimeout.NeverSleep);
 * RestoreFramerate resets that rate and a low-memory message frees unused assets.
 */
using UnityEngine;

public class InitializePlatforms : MonoBehaviour
{
    private void Start()
    {
        RestoreFramerate();
        Screen.sleepTimeout = -1;
    }

    public static void RestoreFramerate()
    {
        Application.targetFrameRate = 30;
    }

    public void OnLowMemoryMsg(string str)
    {
        BeatniksDebugMgr.LogWarning("Low memory - unloading unused assets", 0);
        Resources.UnloadUnusedAssets();
    }
}
