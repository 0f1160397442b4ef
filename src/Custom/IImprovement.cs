using System;

namespace Custom
{
    /// <summary>
    /// An improvement of the player (perk, talent, artifact, blessing): applied to the player, cancelled, and keeps its own data.
    /// </summary>
    public interface IImprovement<TData> : IDisposable
    {
        /// <summary>
        /// The data the improvement keeps for saving.
        /// </summary>
        TData SavableData { get; }

        void Apply(PlayerStateBehaviour player);

        /// <summary>
        /// Undoes what Apply did.
        /// </summary>
        void Cancel();
    }
}
