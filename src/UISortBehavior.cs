/*
 * Keeps this renderer's materials drawn just before or just after a widget, setting their render
 * queue one below or one above that widget's draw call. The front widget takes priority, and
 * nothing changes until the chosen widget has a draw call.
 */
using UnityEngine;

public class UISortBehavior : MonoBehaviour {
    
    public UIWidget widgetInFrontOfMe, widgetBehindMe;
    [System.NonSerialized]
    private Renderer m_renderer;

    void Awake() {
        m_renderer = this.renderer;
    }

    void LateUpdate() {
        if(widgetInFrontOfMe != null && widgetInFrontOfMe.drawCall != null) {
            int newQueue = widgetInFrontOfMe.drawCall.renderQueue - 1;
            foreach(Material mat in m_renderer.materials) {
                mat.renderQueue = newQueue;
            }
        } else if(widgetBehindMe != null && widgetBehindMe.drawCall != null) {
            int newQueue = widgetBehindMe.drawCall.renderQueue + 1;
            foreach(Material mat in m_renderer.materials) {
                mat.renderQueue = newQueue;
            }
        }
    }
}
