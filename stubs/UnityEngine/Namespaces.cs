// Stand-in for the Unity namespaces the game's files import with `using` but take no type from:
// UnityEngine.UI, .SceneManagement, .EventSystems, .Video, .Networking, .SocialPlatforms, .Rendering,
// .Profiling, .Analytics. Each holds one marker type so that its `using` line resolves.
namespace UnityEngine.UI { public static class NamespaceMarker { } }
namespace UnityEngine.SceneManagement { public static class NamespaceMarker { } }
namespace UnityEngine.EventSystems { public static class NamespaceMarker { } }
namespace UnityEngine.Video { public static class NamespaceMarker { } }
namespace UnityEngine.Networking { public static class NamespaceMarker { } }
namespace UnityEngine.SocialPlatforms { public static class NamespaceMarker { } }
namespace UnityEngine.Rendering { public static class NamespaceMarker { } }
namespace UnityEngine.Profiling { public static class NamespaceMarker { } }
namespace UnityEngine.Analytics { public static class NamespaceMarker { } }
