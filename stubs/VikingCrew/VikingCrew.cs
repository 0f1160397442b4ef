// Stand-in for VikingCrew's Tovarisch toolkit (extensions and pooling): src/ names these namespaces only in a using and calls nothing from them, so they are declared empty.

namespace VikingCrew.Tovarisch.Extensions
{
    internal static class NamespaceMarker { }
}

namespace VikingCrew.Tovarisch.Pooling
{
    internal static class NamespaceMarker { }
}
