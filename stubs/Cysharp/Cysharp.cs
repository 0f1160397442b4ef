// Stand-in for UniTask (Cysharp.Threading.Tasks): src/ names these namespaces only in a using and calls nothing from them, so they are declared empty.

namespace Cysharp.Threading.Tasks
{
    internal static class NamespaceMarker { }
}
