/*
 * Holds a base number shaped by additive and multiplicative modifiers. The result (Base + sum of
 * Sum modifiers) × product of the other modifiers is published through ObservableValue and clamped
 * when a range is given. Each added modifier subscribes Recalculate to its OnValueChanged, so
 * later edits to a modifier update the value. DeleteModifier and Clear remove that subscription.
 */
using Models;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

namespace Custom.Values
{
    public class ModifiableValue
    {
        public readonly float Base;
        public ReactiveProperty<float> ObservableValue;
        public readonly List<ModifiableValueData> SumModifiers;
        public readonly List<ModifiableValueData> MultiplyModifiers;
        public readonly Func<ModifiableValueData, bool> IsChangingAllowed;
        /// <summary>
        /// The default (0,0) means no clamping, so a range of exactly 0 to 0 cannot be expressed.
        /// </summary>
        public readonly Vector2 MinMaxValues;
        public float Value => ObservableValue.Value;

        public ModifiableValue(float initialValue, Func<ModifiableValueData, bool> isChangingAllowed = null, Vector2 minMaxValues = default)
        {
            Base = initialValue;
            IsChangingAllowed = isChangingAllowed;
            MinMaxValues = minMaxValues;

            ObservableValue = new ReactiveProperty<float>(initialValue);
            SumModifiers = new List<ModifiableValueData>();
            MultiplyModifiers = new List<ModifiableValueData>();
        }

        public bool AddModifier(ModifiableValueData data, bool isForced = false)
        {
            // isForced skips the validator, and a null validator allows every modifier.
            if (!isForced && IsChangingAllowed != null && !IsChangingAllowed.Invoke(data))
                return false;

            data.OnValueChanged += Recalculate;

            // Any type other than Sum is treated as a multiplier.
            if (data.Type == ModifiableValueData.Types.Sum)
                SumModifiers.Add(data);
            else
                MultiplyModifiers.Add(data);

            Recalculate();

            return true;
        }

        public void Recalculate()
        {
            var sum = SumModifiers.Sum(data => data.Value);

            float multiply = 1;
            if (MultiplyModifiers.Count > 0)
                multiply = MultiplyModifiers.Select(data => data.Value).Aggregate((data1, data2) => data1 * data2);

            // For example, Base 10 with sums 2 and 3 and multipliers 1.5 and 2 gives (10 + 5) × 3
            // = 45. With no modifiers the result is Base.
            ObservableValue.Value = (Base + sum) * multiply;

            if (MinMaxValues != default)
                ObservableValue.Value = Mathf.Clamp(ObservableValue.Value, MinMaxValues.x, MinMaxValues.y);
        }

        public void DeleteModifier(ModifiableValueData data)
        {
            if (data == null)
                return;

            data.OnValueChanged -= Recalculate;

            // Removal from both lists means the modifier's type does not need checking. A modifier
            // added twice loses only one entry and one handler per call.
            MultiplyModifiers.Remove(data);
            SumModifiers.Remove(data);

            Recalculate();
        }

        public void Clear()
        {
            MultiplyModifiers.ForEach(x => x.OnValueChanged -= Recalculate);
            MultiplyModifiers.Clear();

            SumModifiers.ForEach(x => x.OnValueChanged -= Recalculate);
            SumModifiers.Clear();

            Recalculate();
        }
    }
}
