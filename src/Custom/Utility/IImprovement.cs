using System;

namespace Custom
{
    /// <summary>
    /// Улучшение игрока (перк, талант, артефакт, благословение): применяется к игроку, отменяется и сохраняет свои данные.
    /// </summary>
    public interface IImprovement<TData> : IDisposable
    {
        TData SavableData { get; }

        void Apply(PlayerStateBehaviour player);

        void Cancel();
    }
}
