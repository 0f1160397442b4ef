// Stand-in for Unity's API: namespaces that src/ names only in a `using`, with nothing used from them.
namespace UnityEngine.Assertions { internal static class NamespacePlaceholder { } }
namespace UnityEngine.PlayerLoop { internal static class NamespacePlaceholder { } }
namespace UnityEngine.Animations { internal static class NamespacePlaceholder { } }
namespace UnityEngine.U2D { internal static class NamespacePlaceholder { } }
namespace UnityEngine.VFX { internal static class NamespacePlaceholder { } }
namespace UnityEngine.Experimental.Rendering.Universal { internal static class NamespacePlaceholder { } }
namespace UnityEngine.Rendering.Universal { internal static class NamespacePlaceholder { } }
