/*
 * Checks the saved data once, at construction, and routes the player from the result: valid data
 * goes straight to the menu, and broken data opens the window. The window's two buttons either
 * wipe every save and start fresh or quit the application. All three subscriptions share one
 * CompositeDisposable, which Dispose releases.
 */
using Architecture;
using System;
using UniRx;
using UnityEngine;

namespace UI.Windows
{
    public class BrokenSavesWindowPresenter : IDisposable
    {
        private CompositeDisposable disposable;

        public BrokenSavesWindowPresenter(BrokenSavesWindow window, SaveManager saveManager, StartGame startGame)
        {
            disposable = new CompositeDisposable();

            saveManager.LoadAsync(MyObservable.Just())
                .ObserveOnMainThread()
                .Where(_ => !window.IsOpened)
                .Subscribe(loadedData =>
                {
                    if (loadedData.isDataOk)
                        startGame.OpenMenuWindow();
                    else
                        window.Open();
                })
                .AddTo(disposable);

            window.ContinueButton.OnClickAsObservable()
                .Subscribe(_ =>
                {
                    window.Close();
                    saveManager.DeleteAll();
                    startGame.StartGameStream.OnNext(Unit.Default);
                    startGame.OpenMenuWindow();
                })
                .AddTo(disposable);

            window.CancelButton.OnClickAsObservable()
                .Subscribe(_ =>
                {
                    window.Close();
                    Application.Quit();
                })
                .AddTo(disposable);
        }

        public void Dispose()
        {
            disposable?.Dispose();
        }
    }
} 
