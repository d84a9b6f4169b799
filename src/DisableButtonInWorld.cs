/*
 * Greys out or restores a world-space button by swapping its sprite material and text colour.
 * ButtonEnable returns both to the values captured in Awake.
 */
using UnityEngine;

public class DisableButtonInWorld : MonoBehaviour {

    public SpriteRenderer buttonBackground;
    public TextMesh buttonText;
    public Material disabledMaterial;
    private Material defaultMaterial;
    private Color defaultTint;

    // Use this for initialization
    void Awake() {
        defaultMaterial = buttonBackground.material;
        defaultTint = buttonText.color;
    }

    public void ButtonEnable() {
        buttonBackground.material = defaultMaterial;
        buttonText.color = defaultTint;
    }
    public void ButtonDisable() {
        buttonBackground.material = disabledMaterial;
        // Alpha 110/255 on black text, whatever the original tint was.
        buttonText.color = new Color(0, 0, 0, 0.43137255f); //110/255
    }
}
