// Stand-in for Polyperfect's common scripts: src/ names these namespaces only in a using and calls nothing from them, so they are declared empty.

namespace Polyperfect.Common
{
    internal static class NamespaceMarker { }
}
