/*
 * Parameterless methods that switch the UIToggle on this object on or off.
 */
using UnityEngine;

public class UIToggleHooks : MonoBehaviour
{
    public void ToggleOn()
    {
        GetComponent<UIToggle>().Set(true);
    }

    public void ToggleOff()
    {
        GetComponent<UIToggle>().Set(false);
    }
}
