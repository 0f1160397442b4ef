/*
 * Immutable pair of a combo's current count and the time value of its last change, kept for
 * serialization.
 */
using System;

namespace Models.Memento {
    [Serializable]
    public class ComboData {
        public readonly int Count;
        public readonly float LastChangeTime;

        public ComboData(int count, float lastChangeTime) {
            Count = count;
            LastChangeTime = lastChangeTime;
        }
    }
}
