/*
 * Relays a skip to the creator singleton, which stops the song and jumps the machine animation
 * past its end.
 */
using UnityEngine;

public class SkipButton : MonoBehaviour
{
    public void SkipCutscene()
    {
        BeatnikCreator.Instance.SkipCutscene();
    }
}
