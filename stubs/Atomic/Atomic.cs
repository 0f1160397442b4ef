// Stand-in for Atomic (Atomic.Elements): src/ names these namespaces only in a using and calls nothing from them, so they are declared empty.

namespace Atomic.Elements
{
    internal static class NamespaceMarker { }
}
