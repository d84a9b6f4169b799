/*
 * Sends a button press to the current scene's Title component to start online play.
 */
using UnityEngine;

public class TitleButton : MonoBehaviour {
    public void Pressed()
    {
        SceneMgr.Instance.GetCurrentScene().GetComponent<Title>().PlayOnline();
    }
}
