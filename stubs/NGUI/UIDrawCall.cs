// Stand-in for NGUI's UIDrawCall: the render queue a panel hands to a run of its widgets; no mesh, no drawing.
public class UIDrawCall
{
	public enum Clipping
	{
		None,
		SoftClip,
	}

	internal UIDrawCall(UIPanel panel, int renderQueue)
	{
		this.panel = panel;
		this.renderQueue = renderQueue;
	}

	public UIPanel panel { get; private set; }
	public int renderQueue { get; private set; }
}
