// Stand-in for NGUI's UISlider: a progress bar the player can set; it keeps its value.
public class UISlider : UIProgressBar
{
}
