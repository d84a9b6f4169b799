/*
 * Pauses game time for a quarter second after each screen orientation change. It does this by
 * registering itself with TimeMgr as a pauser and removing itself once the countdown ends.
 */
using UnityEngine;
public class OrientationMgr : MonoBehaviour
{

    ScreenOrientation lastOrientation;
    bool isAnimating;
    float timer;
    // Use this for initialization
    void Start()
    {
        lastOrientation = Screen.orientation;
    }

    // Update is called once per frame
    void Update()
    {
        if (Screen.orientation != lastOrientation)
        {
            lastOrientation = Screen.orientation;
            isAnimating = true;
            timer = 0.25f; //seconds, deal with it
            TimeMgr.Instance.AddPauser(this);
        }

        if (isAnimating)
        {
            // Unscaled time keeps the countdown running while game time is paused.
            timer -= Time.unscaledDeltaTime;
            if (timer <= 0f)
            {
                isAnimating = false;
                TimeMgr.Instance.RemovePauser(this);
            }
        }
    }
}
