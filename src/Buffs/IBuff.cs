namespace Buffs
{
    /// <summary>A buff of an artifact, kept by the player's BuffManager.</summary>
    public interface IBuff : System.IDisposable
    {
        /// <summary>
        /// Implementations build this with String.Format, using GetBuffName as the format string.
        /// </summary>
        string Description { get; }
        BuffData SavableData { get; }
        void Apply(PlayerStateBehaviour player);
        void Cancel();
        void Upgrade();
        void DownGrade();
    }
}
