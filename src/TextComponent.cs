/*
 * Shrinks text on its GameObject to three quarters of its font size when the language identifier
 * is rus. It checks for a TextMesh first and falls back to a UILabel otherwise. This runs once
 * from Awake.
 */
using UnityEngine;

public class TextComponent: MonoBehaviour {

    public TextComponent()
    {
    }

    private void Awake()
    {

        // Bodge to fix russian HUD buttons.
        if (Language.GetLanguageIdentifier() == "rus")
        {
            // 3D
            TextMesh textMesh;
            if (textMesh = GetComponent<TextMesh>())
            {
                // The cast truncates, so a size of 30 becomes 22.
                textMesh.fontSize = (int)(textMesh.fontSize * 0.75f);
            }
            else // UI
            {
                UILabel label;
                // The assignment inside the condition relies on Unity's object-to-bool check, so a
                // missing label skips the resize.
                if (label = GetComponent<UILabel>())
                {
                    label.fontSize = (int)(label.fontSize * 0.75f);
                }
            }
        }
    }
}
