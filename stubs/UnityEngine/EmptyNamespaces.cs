// Stand-in for Unity's API: namespaces that src/ names only in a `using`, with nothing used from them.
namespace UnityEngine.Assertions { internal static class NamespacePlaceholder { } }
namespace UnityEngine.PlayerLoop { internal static class NamespacePlaceholder { } }
