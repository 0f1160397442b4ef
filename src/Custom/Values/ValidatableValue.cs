/*
 * Exposes a float read-only and reactively. ChangeTo writes a new value only while a parameterless
 * predicate allows it.
 */
using Models;
using System;
using UniRx;
using UnityEngine;

namespace Custom.Values
{
    /// <summary>
    /// Валидируемое значение, позволяющее установить логику его изменения. Работает по принципу OnNext Subject. 
    /// </summary>
    public class ValidatableValue
    {
        public ReadOnlyReactiveProperty<float> ObservableValue;
        public readonly Func<bool> IsChangingAllowed;

        private readonly ReactiveProperty<float> value;
        public float Value => ObservableValue.Value;

        public ValidatableValue(float value, Func<bool> isChangingAllowed)
        {
            this.value = new ReactiveProperty<float>(value);
            IsChangingAllowed = isChangingAllowed;

            ObservableValue = new ReadOnlyReactiveProperty<float>(this.value);
        }

        public bool ChangeTo(float value)
        {
            // ReactiveProperty emits only when the stored value actually changes.
            if (IsChangingAllowed())
                this.value.Value = value;

            // The predicate is invoked a second time for the result. If its state changes between
            // the two calls, the returned flag can differ from the one that decided the write.
            return IsChangingAllowed();
        }
    }
}
