// Stand-in for Zenject: the namespace of its Asteroids sample, which src/ names only in a `using`, with nothing used from it.
namespace Zenject.Asteroids { internal static class NamespacePlaceholder { } }
