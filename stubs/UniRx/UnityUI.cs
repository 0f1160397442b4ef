// Stand-in for UniRx: its UnityEvent and uGUI extensions (UnityEvent.AsObservable, Button.OnClickAsObservable,
// Slider.OnValueChangedAsObservable), each a listener on the component's event.
using System;
using UnityEngine.Events;
using UnityEngine.UI;
using RxO = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class UnityEventExtensions
    {
        public static IObservable<Unit> AsObservable(this UnityEvent unityEvent) =>
            Observable.Make<Unit>(o =>
            {
                UnityAction listener = () => o.OnNext(Unit.Default);
                unityEvent.AddListener(listener);
                return Disposable.Create(() => unityEvent.RemoveListener(listener));
            });

        public static IObservable<T> AsObservable<T>(this UnityEvent<T> unityEvent) =>
            Observable.Make<T>(o =>
            {
                UnityAction<T> listener = o.OnNext;
                unityEvent.AddListener(listener);
                return Disposable.Create(() => unityEvent.RemoveListener(listener));
            });
    }

    public static class UnityUIComponentExtensions
    {
        public static IObservable<Unit> OnClickAsObservable(this Button button) => button.onClick.AsObservable();

        /// <summary>The slider's value now, then each change.</summary>
        public static IObservable<float> OnValueChangedAsObservable(this Slider slider) =>
            RxO.Defer(() => RxO.StartWith(slider.onValueChanged.AsObservable(), System.Reactive.Concurrency.ImmediateScheduler.Instance, slider.value));
    }

    public static class ObserverExtensions
    {
        public static void OnNext(this IObserver<Unit> observer) => observer.OnNext(Unit.Default);
    }
}
