/*
 * Makes a rechargeable value refill itself each frame once a delay has passed since its last
 * decrease. Both reactive subscriptions belong to one CompositeDisposable, and Dispose stops the
 * recharge and the decrease tracking.
 */
using Models;
using System;
using UniRx;
using UnityEngine;

namespace Custom.Values
{
    public class AutoRechargableValue : RechargableValue, IDisposable
    {
        public readonly ModifiableValue Amount;

        private readonly CompositeDisposable disposable;
        private float lastRechargeTime, lastReduceTime;
        private float delayTimer;

        public AutoRechargableValue(float max, float value, Func<ModifiableValueData, bool> isChangingMaxAllowed,
            Func<float, bool> isChangingAllowed, Func<ModifiableValueData, bool> isModifiersChangingAllowed,
            Func<ModifiableValueData, bool> isModifyTimeAllowed, Func<ModifiableValueData, bool> isModifyCountAllowed,
            Func<float, bool> isRechargeAllowed, float rechargeCount, float rechargeDelay) :
            base(max, value, isChangingMaxAllowed, isChangingAllowed, isModifiersChangingAllowed)
        {
            Amount = new ModifiableValue(rechargeCount, isModifyCountAllowed);
            disposable = new CompositeDisposable();
            // Starting the timer at the full delay lets recharge begin on the first frame the
            // value is below its maximum.
            delayTimer = rechargeDelay;

            // Each frame below the maximum, the recharge check receives the constructor's
            // rechargeCount and the timer advances. Once the delay is reached, Amount per second
            // is added as a forced delta. For example, Amount 5 at a 0.02 s frame gives 0.1, which
            // still passes through the base modifiers and is clamped to the maximum.
            Observable
                .EveryUpdate()
                .Where(_ => Value < MaxValue.Value)
                .Where(_ => isRechargeAllowed(rechargeCount))
                .Do(_ => delayTimer += Time.deltaTime)
                .Where(_ => delayTimer >= rechargeDelay)
                .Subscribe(_ => ChangeAt(Amount.Value * Time.deltaTime, true))
                .AddTo(disposable);

            // Only a drop in value restarts the delay. The recharge itself raises the value, so it
            // never resets the timer. For example, with a delay of 2, recharge resumes 2 seconds
            // after the last hit.
            ObservableValue
                .Pairwise((previous, current) => current < previous)
                .Where(x => x)
                .Subscribe(_ => {

                    delayTimer = 0f;
                }).AddTo(disposable);
        }

        public void Dispose()
        {
            disposable?.Dispose();
        }
    }
}
