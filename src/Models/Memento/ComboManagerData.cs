/*
 * Serializable holder for two separate combo snapshots, one tracking hits and one tracking kills,
 * each a ComboData.
 */
using System;

namespace Models.Memento {
    [Serializable]
    public class ComboManagerData {
        public readonly ComboData HitComboData;
        public readonly ComboData KillComboData;
        public ComboManagerData(ComboData hitComboData, ComboData killComboData) {
            HitComboData = hitComboData;
            KillComboData = killComboData;
        }
    }
}
