/*
 * Serializable wrapper around a list of Effect.Data entries; the list is stored by reference, not
 * copied.
 */
using System;
using Effects.Base;
using System.Collections.Generic;

namespace Models.Memento {
    [Serializable]
    public class EffectManagerData {
        public readonly List<Effect.Data> Effects;
        public EffectManagerData(List<Effect.Data> effects) {
            Effects = effects;
        }
    }
}
