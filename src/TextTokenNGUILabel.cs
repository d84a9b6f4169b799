/*
 * Fills the UILabel on its GameObject with the text for token. When formatted is set, the text
 * goes through @name substitution and optional coloring. Awake ensures a TextComponent is present
 * so the language font adjustment applies.
 */
using UnityEngine;

public class TextTokenNGUILabel : MonoBehaviour {

    public string token;
    public bool formatted;
    public bool nameColored;
    public Color textColor;

    void Awake() {
        gameObject.GetOrAddComponent<TextComponent>();
    }

    // Use this for initialization
    void Start () {
        // Only formatted labels contain the beatnik name, so only they refresh when the current
        // beatnik changes.
        if (formatted && BeatnikMgr.Instance) {
            BeatnikMgr.Instance.OnCurrentBeatnikChanged += HandleOnCurrentBeatnikChanged;
        }
        Refresh();
    }

    void HandleOnCurrentBeatnikChanged (object sender, BeatnikMgr.BeatnikArgs args)
    {
        Refresh();
    }
    public void Refresh () {
        // Without a TextDataMgr, the label keeps its existing text until the next Refresh.
        if (TextDataMgr.Instance) {

            if(formatted) {
		        GetComponent<UILabel>().text = TextDataMgr.Instance.GetProcessedString(token, nameColored, textColor);
            } else {
		        GetComponent<UILabel>().text = TextDataMgr.Instance.GetString(token);
            }
		}
	}

    void OnDestroy() {
        // Removing a handler that was never added is harmless in C#, so unformatted labels can
        // take this path too.
        if (BeatnikMgr.Instance) {
            BeatnikMgr.Instance.OnCurrentBeatnikChanged -= HandleOnCurrentBeatnikChanged;
        }
    }
}
