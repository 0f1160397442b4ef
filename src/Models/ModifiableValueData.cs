using System;

namespace Models
{
    /// <summary>
    /// A modifier of a value (ModifiableValue, RechargableValue): its source, its type (a sum or a multiplier) and its amount.
    /// </summary>
    public class ModifiableValueData
    {
        public enum ModifierType
        {
            Sum,
            Multiply
        }

        public static class Types
        {
            public const ModifierType Sum = ModifierType.Sum;
            public const ModifierType Multiply = ModifierType.Multiply;
        }

        public readonly Type Id;
        public readonly ModifierType Type;
        public event Action OnValueChanged;

        private float value;

        public float Value
        {
            get => value;
            set
            {
                // Exact float comparison: assigning the current value raises no OnValueChanged, so
                // listeners recompute only on a real change.
                if (this.value == value)
                    return;

                this.value = value;
                OnValueChanged?.Invoke();
            }
        }

        /// <summary>
        /// Neutral default: a multiplier starts at 1 and a sum at 0, so a fresh modifier leaves the
        /// value as it was (x*1, x+0).
        /// </summary>
        public ModifiableValueData(Type id, ModifierType type) : this(id, type == ModifierType.Multiply ? 1f : 0f, type)
        {
        }

        public ModifiableValueData(Type id, float value, ModifierType type)
        {
            Id = id;
            this.value = value;
            Type = type;
        }
    }
}
