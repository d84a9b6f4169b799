// CityWalkingBeatnikMgr imports this namespace and takes nothing from it; the placeholder declares
// it.
namespace BeatniksInternal
{
	internal static class Placeholder { }
}
