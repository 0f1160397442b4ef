// Stand-in for DOTween: a namespace that src/ names only in a `using`, with nothing used from it.
namespace DG.Tweening.Plugins.Core.PathCore { internal static class NamespacePlaceholder { } }
