/*
 * Attaches an empty handler to each listed font's textureRebuildCallback on Awake and detaches it
 * on destroy, so each font has a listener for as long as this object lives.
 */
using UnityEngine;

public class FontWorkaround : MonoBehaviour {
    public Font[] fonts;

	void Awake () {
        for (int i = 0; i < fonts.Length; i++) {
            Font f = fonts[i];
            f.textureRebuildCallback += DummyCallback;
        }
	}

    void DummyCallback()
    {
        // do nothing
    }
	
    void OnDestroy()
    {
        for (int i = 0; i < fonts.Length; i++) {
            Font f = fonts[i];
            f.textureRebuildCallback -= DummyCallback;
        }
    }
}
