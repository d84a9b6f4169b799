// Stand-in for the namespaces UnityEngine.UI and UnityEngine.SocialPlatforms (Unity 4.6): the game only imports them.
namespace UnityEngine.UI
{
	internal static class ImportOnly { }
}

namespace UnityEngine.SocialPlatforms
{
	internal static class ImportOnly { }
}
