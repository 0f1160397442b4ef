// Namespaces of the game that files name in a using but whose types are not in this repository: declared empty so
// those usings resolve.
namespace Quests.Models { internal static class NamespaceMarker { } }
namespace Quests.Missions { internal static class NamespaceMarker { } }
namespace MapCreationSystem.OutcomeStorage { internal static class NamespaceMarker { } }
namespace UI.TransitionScreen { internal static class NamespaceMarker { } }
