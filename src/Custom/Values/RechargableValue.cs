/*
 * Keeps a current value between 0 and MaxValue, where MaxValue is a ModifiableValue. Whenever the
 * maximum changes, the current value is clamped again. ChangeAt applies a delta that first passes
 * through this class's own Sum and Multiply modifiers, and ChangeTo sets an absolute value gated
 * by IsChangingAllowed. The modifiers here only reshape deltas given to ChangeAt and do not touch
 * MaxValue.
 */
using Models;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

namespace Custom.Values
{
    public class RechargableValue
    {
        public const float MinValue = 0f;

        public readonly ModifiableValue MaxValue;
        public ReadOnlyReactiveProperty<float> ObservableValue;
        public readonly Func<ModifiableValueData, bool> IsModifiersChangingAllowed;
        public readonly List<ModifiableValueData> SumModifiers, MultiplyModifiers;

        private readonly ReactiveProperty<float> value;
        public float Value => ObservableValue.Value;
        /// <summary>
        /// Returns 0 when the maximum is zero or less, so no division by zero occurs.
        /// </summary>
        public float ValueFraction => MaxValue.Value > 0 ? Value / MaxValue.Value : 0;
        /// <summary>
        /// Float comparisons use Mathf.Approximately, so tiny rounding leftovers still count as
        /// full or empty.
        /// </summary>
        public bool IsMaxValue => Mathf.Approximately(Value, MaxValue.Value);
        public bool IsMinValue => Mathf.Approximately(Value, MinValue);
        public Func<float, bool> IsChangingAllowed { get; private set; }
        public Subject<float> OnChanged = new Subject<float>();

        public RechargableValue(float max, float value, Func<ModifiableValueData, bool> isChangingMaxAllowed,
            Func<float, bool> isChangingAllowed, Func<ModifiableValueData, bool> isModifiersChangingAllowed)
        {
            this.value = new ReactiveProperty<float>(value);
            ObservableValue = new ReadOnlyReactiveProperty<float>(this.value);

            MaxValue = new ModifiableValue(max, isChangingMaxAllowed);
            IsChangingAllowed = isChangingAllowed;
            IsModifiersChangingAllowed = isModifiersChangingAllowed;

            // ReactiveProperty emits its current value on subscribe, so an initial value above the
            // maximum is clamped at once. For example, max 50 with value 80 becomes 50.
            MaxValue.ObservableValue.Subscribe(_ => {

                OnMaxValueChanged();
            });

            SumModifiers = new List<ModifiableValueData>();
            MultiplyModifiers = new List<ModifiableValueData>();
        }

        public virtual bool ChangeAt(float value, bool isForced = false)
        {
            // Emits the raw delta before the modifiers and before validation, even when the change
            // is then refused.
            OnChanged.OnNext(value);

            // For example, a value of 40 with a delta of -10, a Sum modifier of 2 and a Multiply
            // modifier of 0.5 gives (-10 + 2) × 0.5 = -4, so the value becomes 36.
            return ChangeTo(this.value.Value + Recalculate(value), isForced);
        }

        public virtual bool ChangeTo(float value, bool isForced = false)
        {
            // The validator receives the current value minus the new one, so a decrease is
            // positive. Going from 40 to 36 passes 4.
            var result = IsChangingAllowed(this.value.Value - value);

            // A forced change is written even when the validator refuses, but the return value
            // still reports the refusal.
            if (result || isForced)
                this.value.Value = GetValidatedValue(value);

            return result;
        }

        /// <summary>
        /// Unlike ModifiableValue, no OnValueChanged subscription is made. Modifiers are read fresh
        /// on every ChangeAt call.
        /// </summary>
        public bool AddModifier(ModifiableValueData data, bool isForced = false)
        {
            if (!isForced && IsModifiersChangingAllowed != null && !IsModifiersChangingAllowed(data))
                return false;

            if (data.Type == ModifiableValueData.Types.Sum)
                SumModifiers.Add(data);
            else
                MultiplyModifiers.Add(data);

            return true;
        }

        public void DeleteModifier(ModifiableValueData data)
        {
            if (data == null)
                return;

            MultiplyModifiers.Remove(data);
            SumModifiers.Remove(data);
        }

        public void Reset()
        {
            // Writes zero directly, without the validator or OnChanged.
            value.Value = 0;
        }

        private float GetValidatedValue(float value)
        {
            return Mathf.Clamp(value, MinValue, MaxValue.Value);
        }

        private void OnMaxValueChanged()
        {
            value.Value = GetValidatedValue(value.Value);
        }

        private float Recalculate(float value)
        {
            float sum = SumModifiers.Sum(data => data.Value);

            float multiply = 1;
            if (MultiplyModifiers.Count > 0)
            {
                multiply = MultiplyModifiers
                    .Select(data => data.Value)
                    .Aggregate((data1, data2) => data1 * data2);
            }

            return (value + sum) * multiply;
        }
    }
}
