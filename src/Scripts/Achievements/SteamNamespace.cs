// The game's Steam achievements namespace, named in a using but whose types are not in this repository (the Steam
// calls are made by AchievementManager and MySteamManager): declared empty so that using resolves.
namespace Achievements.Steam { internal static class NamespaceMarker { } }
