/// <summary>
/// The seasonal look of the game. The values are the skin ids of the "skins" data and index the
/// per-skin inspector arrays, so they run from 0 without gaps.
/// </summary>
public enum VisualSkins
{
	Default = 0,
	Winter = 1,
}
