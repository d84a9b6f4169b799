/// <summary>
/// The rhythm subdivision a Bounce platform was placed on, from the finest to the coarsest.
/// </summary>
public enum PlatformPattern
{
	kEighths = 0,
	kQuarters = 1,
	kKicksAndSnares = 2,
	kHalfs = 3,
}
