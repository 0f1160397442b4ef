// Stand-in for Damage Numbers Pro: src/ names these namespaces only in a using and calls nothing from them, so they are declared empty.

namespace DamageNumbersPro
{
    internal static class NamespaceMarker { }
}
