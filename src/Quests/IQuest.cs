using System;

namespace Quests
{
    /// <summary>A quest that keeps its run's progress in a TData.</summary>
    public interface IQuest<out TData> : IDisposable
    {
        /// <summary>
        /// Being covariant (out) lets an IQuest of derived data be used as an IQuest of its base
        /// data.
        /// </summary>
        TData ResettableData { get; }
    }
}
