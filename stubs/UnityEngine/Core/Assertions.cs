// Stand-in for Unity's UnityEngine.Assertions namespaces: the game only imports them, so they hold no public members.
namespace UnityEngine.Assertions { internal static class NamespaceMarker { } }
namespace UnityEngine.Assertions.Comparers { internal static class NamespaceMarker { } }
