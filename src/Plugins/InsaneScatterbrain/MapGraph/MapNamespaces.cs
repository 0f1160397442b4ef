// Namespaces of the game's map code that files name in a using but whose types are not in this repository: declared
// empty so those usings resolve.
namespace MapSystem { internal static class NamespaceMarker { } }
namespace MapsNew { internal static class NamespaceMarker { } }
namespace GameScene.ViewModels { internal static class NamespaceMarker { } }
