/*
 * Counts a combo: each item pushed into AddStream raises the count by one, and the count drops
 * back to zero once more than Timeout seconds pass without an increase. Save and Load capture and
 * restore the count together with the time of its last change.
 */
using Models.Memento;
using System;
using UniRx;
using UnityEngine;

namespace Custom.Values
{
    public class ComboValue : IDisposable
    {
        public readonly ModifiableValue Timeout;
        public readonly ReadOnlyReactiveProperty<int> Count;
        /// <summary>
        /// Goes negative after expiry. For example, with Timeout 3, the last change at 10 and the
        /// time now 11.5, the remaining time is 1.5.
        /// </summary>
        public float RemainingTime => Timeout.Value - (Time.time - lastChangeTime);

        public Subject<DamageResponseData> AddStream = new Subject<DamageResponseData>();

        private ReactiveProperty<int> count = new ReactiveProperty<int>();
        private readonly CompositeDisposable disposable = new CompositeDisposable();
        private float lastChangeTime;

        public ComboValue(float timeout)
        {
            Timeout = new ModifiableValue(timeout);
            Count = new ReadOnlyReactiveProperty<int>(count);

            // Only positive counts refresh the timestamp, so the reset to zero does not start a
            // new window.
            Count
                .Where(x => x > 0)
                .Subscribe(x => lastChangeTime = Time.time)
                .AddTo(disposable);

            AddStream
                .Subscribe(_ => count.Value++)
                .AddTo(disposable);

            // Checked every frame. The count > 0 test keeps an empty combo from being reset over
            // and over.
            Observable
                .EveryUpdate()
                .Where(_ => Time.time - lastChangeTime > Timeout.Value && count.Value > 0)
                .Subscribe(_ => count.Value = 0)
                .AddTo(disposable);
        }

        public void Dispose()
        {
            disposable?.Dispose();
        }

        public ComboData Save()
        {
            return new ComboData(count.Value, lastChangeTime);
        }

        public void Load(ComboData data)
        {
            // The count is set first, because a positive change stamps the current time. The saved
            // timestamp is then written after it, so the saved time wins.
            count.Value = data.Count;
            lastChangeTime = data.LastChangeTime;
        }
    }
}
