/*
 * Greys a button out or restores it by swapping the shader on its background and extra sprites,
 * dimming its label and, when disableColliders is set, turning colliders off so it stops taking
 * input. Awake saves the values that ButtonEnable puts back, so Awake must run before either
 * method. Both methods end by rebuilding the panel's draw calls.
 */
using UnityEngine;

public class DisableButton : MonoBehaviour {

    public UI2DSprite buttonBackground;
    public UI2DSprite[] additionalSprites;
    public Collider[] additionalColliders;
    public UILabel buttonText;
    public Shader disabledShader;
    private Shader defaultShader;
    private Color defaultTint;
    public bool disableColliders = true;
    private bool isDisabled = false;
    void Awake() {
        // Only the background's shader is saved, and ButtonEnable gives this same shader to every
        // sprite in additionalSprites as well.
        defaultShader = buttonBackground.shader;
        if (buttonText) {
            // Without a label, defaultTint keeps its default value, and ButtonEnable never uses it
            // because it checks buttonText too.
            defaultTint = buttonText.color;
        }
    }

    //bleh, this almost mimics uibutton's "isColliderEnabled" function
    //but how else can i use it..
    public void ButtonEnable() {
        isDisabled = false;
        buttonBackground.shader = defaultShader;
        if(disableColliders && buttonBackground.collider != null) {
            buttonBackground.collider.enabled = true;
        }
        foreach(UI2DSprite sprite in additionalSprites) {
            sprite.shader = defaultShader;
            if(disableColliders && sprite.collider != null) {
                sprite.collider.enabled = true;
            }
        }
        if(disableColliders) {
            // These colliders are toggled only when disableColliders is set, just like the
            // background and sprite colliders.
            foreach(BoxCollider collider in additionalColliders) {
                collider.enabled = true;
            }
        }
        if(buttonText) {
            buttonText.color = defaultTint;
        }
        // The panel rebuilds its draw calls so the swapped shaders are drawn; this is skipped when
        // the background has no panel.
        if(buttonBackground.panel) {
            buttonBackground.panel.RebuildAllDrawCalls();
        }
    }
    public void ButtonDisable() {
        isDisabled = true;
        buttonBackground.shader = disabledShader; //set gray
        if(disableColliders && buttonBackground.collider != null) {
            buttonBackground.collider.enabled = false;
        }
        foreach(UI2DSprite sprite in additionalSprites) {
            sprite.shader = disabledShader;
            if(disableColliders && sprite.collider != null) {
                sprite.collider.enabled = false;
            }
        }
        if(disableColliders) {
            foreach(BoxCollider collider in additionalColliders) {
                collider.enabled = false;
            }
        }
        if(buttonText) {
            // Black at alpha 0.5 replaces any tint, and ButtonEnable restores the colour saved in
            // Awake.
            buttonText.color = new Color(0, 0, 0, 0.5f); //make black, but half transparent
        }
        if(buttonBackground.panel) {
            buttonBackground.panel.RebuildAllDrawCalls();
        }
    }

    /// <summary>
    /// Gives the state set by the last ButtonEnable or ButtonDisable call, and false if neither has
    /// run yet.
    /// </summary>
    public bool IsDisabled() {
        return isDisabled;
    }
}
