/*
 * Counts combo hits and drops the count to zero once no new hit arrives within the timeout. Each
 * AddStream emission adds one, each positive count stamps the time, and a per-frame check zeroes
 * the count after Timeout.Value seconds. Dispose ends all three subscriptions.
 */
using System;
using Custom.Values;
using UniRx;
using UnityEngine;

namespace Managers.Combo
{
    public class ComboValue : IDisposable
    {
        public readonly ModifiableValue Timeout;
        public readonly ReadOnlyReactiveProperty<int> Count;
        
        public Subject<Unit> AddStream = new();

        private readonly ReactiveProperty<int> count = new();
        private readonly CompositeDisposable disposable = new();
        private float lastChangeTime;
        
        public ComboValue(float timeout)
        {
            Timeout = new ModifiableValue(timeout);
            Count = count.ToReadOnlyReactiveProperty();

            Count.Where(x => x > 0).Subscribe(_ =>
            {
                lastChangeTime = Time.time;
            }).AddTo(disposable);

            AddStream.Subscribe(_ =>
            {
                count.Value++;
            }).AddTo(disposable);

            // With a timeout of 2 and the last hit at t 10, the first frame after t 12 resets to
            // zero.
            Observable.EveryUpdate().Where(_ => Time.time - lastChangeTime > Timeout.Value && count.Value > 0)
                .Subscribe(_ =>
                {
                    count.Value = 0;
                }).AddTo(disposable);
        }

        public void Dispose()
        {
            disposable.Dispose();
        }
    }
}
