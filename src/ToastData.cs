/*
 * Bundles one toast's kind, text, optional texture and singleton flag.
 */
using UnityEngine;

public struct ToastData
{
    public ToastType type;
    public string text;
    public Texture2D tex;
    public bool singleton;
    public ToastData(ToastType type, string text, Texture2D tex, bool singleton) {
        this.type = type;
        this.text = text;
        this.tex = tex;
        this.singleton = singleton;
    }
}
