// Stand-in for the Unity engine: namespaces the project names only in using lines
// (a namespace exists in an assembly only through a type, hence one internal marker each).
namespace UnityEngine.UI { internal static class NamespaceMarker { } }
namespace UnityEngine.SceneManagement { internal static class NamespaceMarker { } }
namespace UnityEngine.SocialPlatforms { internal static class NamespaceMarker { } }
