// BeatnikSongPlayer imports this namespace and takes nothing from it; the placeholder declares it.
namespace BeatnikData
{
	internal static class Placeholder { }
}
