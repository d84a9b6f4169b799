/*
 * Plain holder for three colors, assigned together through the constructor.
 */
using UnityEngine;

public struct BeatnikColorPalette
{
    public Color primary;
    public Color secondary;
    public Color tertiary;

    public BeatnikColorPalette(Color primary, Color secondary, Color tertiary)
    {
        this.primary = primary;
        this.secondary = secondary;
        this.tertiary = tertiary;
    }
}
