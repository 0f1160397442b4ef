// Stand-in for MiscUtil (Jon Skeet's utility library): src/ names these namespaces only in a using and calls nothing from them, so they are declared empty.

namespace MiscUtil
{
    internal static class NamespaceMarker { }
}
