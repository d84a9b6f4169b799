/*
 * Scales fontSize against a 1080-pixel screen height at Start; at 540 pixels, 12 gives 6, plus 1,
 * so 7.
 */
using UnityEngine;

[ExecuteInEditMode]
public class NormalizedGUIText : MonoBehaviour
{
    public int fontSize = 12;

    void Start()
    {
        this.SetFontSize();
    }

    private void SetFontSize()
    {
        float size = ((float)Screen.height / 1080.0f) * fontSize;
        guiText.fontSize = (int)(size + 1);
    }
}
