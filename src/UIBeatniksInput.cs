/*
 * Keeps an NGUI text input selected across a screen orientation change: a change opens a
 * 0.1-second window in which a deselection of the selected input is undone at the end of the
 * frame.
 */
using System.Collections;
using UnityEngine;

public class UIBeatniksInput : UIInput
{
    private ScreenOrientation orientation;
    private bool reselect;

    protected override void Update()
    {
        base.Update();
        if (orientation != Screen.orientation)
        {
            StartCoroutine("ReselectIfFlipped");
            orientation = Screen.orientation;
        }
    }

    private IEnumerator ReselectIfFlipped()
    {
        reselect = true;
        yield return new WaitForSeconds(0.1f);
        reselect = false;
    }

    protected override void OnSelect(bool isSelected)
    {
        if (isSelected)
        {
            orientation = Screen.orientation;
        }
        else if (this.isSelected && reselect)
        {
            StartCoroutine(WaitThenSelect());
        }
        base.OnSelect(isSelected);
    }

    private IEnumerator WaitThenSelect()
    {
        yield return new WaitForEndOfFrame();
        UICamera.selectedObject = gameObject;
    }
}
