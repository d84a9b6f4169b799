/// <summary>
/// Holds the animation name and layer read for one slider entry.
/// </summary>
public struct BeatnikSlider {
    public string animName;
    public int layer;
    public BeatnikSlider(string animName, int layer) {
        this.animName = animName;
        this.layer = layer;
    }
}
