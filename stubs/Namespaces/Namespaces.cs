// Stand-in for namespaces that src/ imports but takes nothing from (Prime31's P31 utility namespaces, Extensions, UniExtensions): one internal placeholder each, so that the imports resolve.
namespace P31 { internal static class Placeholder { } }
namespace P31.Utils { internal static class Placeholder { } }
namespace P31.RestKit { internal static class Placeholder { } }
namespace P31.RestKit.Network { internal static class Placeholder { } }
namespace P31.ResourceLarry { internal static class Placeholder { } }
namespace P31.NetworkRequests { internal static class Placeholder { } }
namespace P31RestKit { internal static class Placeholder { } }
namespace Extensions { internal static class Placeholder { } }
namespace UniExtensions { internal static class Placeholder { } }
