/*
 * Pairs a window of type T with the windows manager and the window input. It opens and closes the
 * window through the manager, relays the input's Close and Apply events while the window's object
 * is active in the hierarchy, and reports applies and closes through subjects. Its subscriptions
 * live in one CompositeDisposable that Dispose releases.
 */
using System;
using Effects.Base;
using Modifiers;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Windows
{
    public abstract class BaseWindowPresenter<T> : IDisposable where T : Window
    {
        public IObservable<bool> OnComplete { get; set; }

        public bool IsOpened { get; protected set; }

        public Subject<bool> OnCompleted = new Subject<bool>();
        public Subject<Unit> OnApplyed = new Subject<Unit>();
        public Subject<Unit> OnClose = new Subject<Unit>();

        protected Modifiers.WindowInputManager windowInput;
        protected WindowsManager windowsManager;
        protected T window;

        protected CompositeDisposable disposable = new CompositeDisposable();
       

        public BaseWindowPresenter(Modifiers.WindowInputManager windowInput, T window, WindowsManager windowsManager)
        {
            this.windowInput = windowInput;
            this.window = window;
            this.windowsManager = windowsManager;

            OnComplete = OnCompleted.AsObservable();
            
            // Because of this filter, only presenters whose window is currently shown react, so
            // several presenters can listen to one input source.
            this.windowInput.Close.Where(_ => window != null && window.gameObject.activeInHierarchy)
                .Subscribe(_ =>
                {
                    this.Close();
                }).AddTo(disposable);

            this.windowInput.Apply.Where(_ => window != null && window.gameObject.activeInHierarchy)
            .Subscribe(_ =>
            {
                this.Apply();
            }).AddTo(disposable);
        }

        public virtual void Open()
        {
            IsOpened = true;
            windowsManager.Open(window);
        }

        public virtual void Apply()
        {
            window.Apply();
            OnApplyed.OnNext(Unit.Default);
        }

        public virtual void Close()
        {
            // The guard reads the window's own IsOpened, which is set only when the window
            // actually opens; the manager delays that by two frames, so a Close before then
            // returns here.
            if (!window.IsOpened)
            {
                return;
            }

            IsOpened = false;
            OnClose.OnNext(Unit.Default);
            windowsManager.Close(window);
        }

        public void Dispose()
        {
            this.disposable?.Dispose();
        }
    }
}
