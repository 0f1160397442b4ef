// Stand-in for AlmostEngine's screenshot preview tool: src/ names these namespaces only in a using and calls nothing from them, so they are declared empty.

namespace AlmostEngine.Preview
{
    internal static class NamespaceMarker { }
}
