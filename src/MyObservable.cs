/*
 * UniRx helpers: single-value observables, a repeating timer with random intervals, shared replay,
 * and switch-based flattening.
 */
using System;
using UniRx;

public static class MyObservable
{
    public static IObservable<Unit> Just()
    {
        // Emits one value and never completes, so subscribers stay subscribed until they dispose.
        return Observable.CreateSafe<Unit>(observer =>
        {
            observer.OnNext(Unit.Default);
            return Disposable.Empty;
        });
    }
    
    public static IObservable<T> Just<T>(T value)
    {
        return Observable.CreateSafe<T>(observer =>
        {
            observer.OnNext(value);
            return Disposable.Empty;
        });
    }
    
    public static IObservable<DateTime> CreateRandomTimer(int minValue, int maxValue)
    {
        return Observable.CreateSafe<DateTime>(
            observer =>
            {
                // Each subscriber gets its own Random and timer. Next excludes maxValue, so with 2
                // and 5 the gaps are 2, 3 or 4 whole seconds. minValue must be at least 1, because
                // System.Timers.Timer rejects a zero interval.
                var random = new System.Random();

                var timer = new System.Timers.Timer
                {
                    Enabled = true,
                    Interval = random.Next(minValue, maxValue) * 1000
                };

                // if elapsed raise the call back and reset the timer interval.
                System.Timers.ElapsedEventHandler onElapsed = (sender, e) =>
                {
                    // System.Timers.Timer raises Elapsed on a thread-pool thread, so OnNext runs
                    // off Unity's main thread.
                    observer.OnNext(e.SignalTime);

                    var t = (System.Timers.Timer)sender;
                    t.Stop();
                    t.Interval = random.Next(minValue, maxValue) * 1000;
                    t.Start();
                };
                timer.Elapsed += onElapsed;

                timer.Start();
                return Disposable.Create(() =>
                {
                    // Unhooks the handler before disposing, so a tick already underway cannot
                    // reach an observer that has been released.
                    timer.Elapsed -= onElapsed;

                    timer.Dispose();
                });
            });
    }
    
    public static IObservable<T> ShareReplay<T>(this IObservable<T> source, int replay = 1)
    {
        // Replay keeps the last replay values for late subscribers. RefCount connects on the first
        // subscriber and disconnects when the last one leaves.
        return Observable.RefCount(Observable.Replay(source, replay));
    }

    public static IObservable<V> SelectTo<T,V>(this IObservable<T> source, V value)
    {
        return source.Select(_ => value);
    }

    public static IObservable<V> SelectManyLatest<T, V>(this IObservable<T> source, Func<T, IObservable<V>> selector)
    {
        // Switch drops the previous inner observable whenever a new source value arrives.
        return source.Select(selector).Switch();
    }
        
    public static IObservable<V> SelectManyFirst<T, V>(this IObservable<T> source, Func<T, IObservable<V>> selector)
    {
        // Same switching as SelectManyLatest, but Publish with RefCount shares one upstream
        // subscription among all subscribers.
        return source.Select(selector).Switch().Publish().RefCount();
    }
}
