using UniRx;

namespace Actors.Other
{
    /// <summary>Something that tells when it gets disabled.</summary>
    public interface IDisabable
    {
        /// <summary>
        /// Carries no data; subscribers learn only that disabling happened.
        /// </summary>
        System.IObservable<Unit> OnDisable { get; }
    }
}
